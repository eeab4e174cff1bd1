/*
 * Treats the open Excel workbook itself as the data source instead of calling an API. The trial
 * balance is read from the active workbook through ExcelTrialBalanceRepository and mapped to flat
 * rows that the rest of the add-in consumes like any other connection's output. Route and endpoint
 * properties throw on access, so callers must not read them for this connection type. Detection
 * and visibility depend on a workbook named range and on the installed starter version.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Utilities;
using System.Data;
using System.Windows;

namespace Workpapers.Next.Services.Connections
{
    public class ExcelService : ConnectionService
    {
        public override ApiType ApiType => ApiType.Excel;

        public override string ConnectionRoute => throw new ArgumentException("Excel connections are not managed through the Smart Workpapers site.");

        protected override string ImageName => "Excel.png";

        protected override string IconName => "Icon_Excel.png";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 19);

        public override string ConnectionEndpointUrl => throw new ArgumentException("Excel does not require an API connection.");

        public override bool RequiresIndividualFileAdd => false;

        public override bool RequiresDates => false;

        protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
        {
			// Active only when the Cl_FileId range holds "Excel" and the starter version is 2.2 or
			// higher, so a 2.1 workbook with that value is not detected.
			return RangeUtils.GetRangeValue(workbook, "Cl_FileId") == "Excel" 
				&& AppState.StarterVersion >= new Version("2.2");
        }

		protected override bool IsDisplayed(ApplicationType applicationType)
		{
			// From starter version 2.3 this connection is shown for every product type. At 2.2 it
			// is shown for every type except ConnectedSmsf, and below 2.2 it is hidden.
			return AppState.StarterVersion >= new Version("2.3") 
				|| (applicationType.ProductType != ProductType.ConnectedSmsf && AppState.StarterVersion >= new Version("2.2"));
		}

		public override Task<IEnumerable<AccountingFileDto>> GetAccountingFiles(string search = null)
		{
			throw new NotImplementedException("Excel does not contain accounting files");
		}

        public override Task<DTOs.ClientDetail> GetClientDetails(Views.FileSources.ConnectionSelectionDetails details)
		{
			return Task.FromResult(new DTOs.ClientDetail());
		}

		public override async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
		{
            Microsoft.Office.Interop.Excel.Workbook activeWorkbook = null;
			try
			{
                activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                var excelTrialBalance = new ExcelTrialBalanceRepository(activeWorkbook).ReadAll();
                var trialBalance = new List<ITrialBalanceRow>();
                // Incremented only for rows that are kept, so sort orders stay contiguous even
                // when blank-name rows are skipped.
                int sortOrder = 1;
				foreach (var row in excelTrialBalance)
				{
					if (string.IsNullOrWhiteSpace(row.AccountName))
						continue;
					
					// For example, AccountNo "200", AccountName "Sales", Debit 150 and Credit 40
					// produce Id "200", the name "Sales (200)" and a CurrentBalance of 110. With
					// no AccountNo, both Id and name fall back to "Sales".
					var tbr = new TrialBalanceRow()
					{
						Level = 2,
						Format = "Line_2",
						Section = "_",
						Id = string.IsNullOrWhiteSpace(row.AccountNo) ? row.AccountName : row.AccountNo,
						AccountName = string.IsNullOrWhiteSpace(row.AccountNo) ? row.AccountName : row.AccountName + " (" + row.AccountNo + ")",
						CurrentBalance = row.Debit - row.Credit,
						SortOrder = sortOrder,
					};
					
					trialBalance.Add(tbr);
					sortOrder++;
				}

                await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh)); 

                return trialBalance.AsEnumerable();
            }
            catch (Exception ex)
            {
                // Any failure is logged and the method then returns an empty sequence instead of
                // throwing.
                Log.Error(ex, ex.GetBestMessage());
            }
            finally
            {
                // Releases the COM reference to the workbook on both success and failure paths.
                ComHelper.ReleaseCom(ref activeWorkbook, "activeWorkbook", true);
            }

            return Enumerable.Empty<ITrialBalanceRow>();
		}

		public override async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
		{
            await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));
            throw new NotImplementedException("Unable to access detailed General Ledger from Excel");
        }
    }
}
