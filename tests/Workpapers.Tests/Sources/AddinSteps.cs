using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.TrialBalanceImport;
using Workpapers.Next.Views.FileSources;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Sources
{
    /// <summary>
    /// The add-in's own steps, called as the method that joins them calls them, where Mono cannot
    /// run that method: FileSources.LoadCommand.Execute and UserActions.RefreshTrialBalance name
    /// WPF windows (the Cirrus dataset and refresh dialogs), so Mono, which has no
    /// PresentationFramework, cannot compile them; and the refresh starts with the licence check,
    /// which the stand-in licensing always refuses.
    /// </summary>
    internal static class AddinSteps
    {
        /// <summary>
        /// LoadCommand.Execute for the panel's choice, after the Cirrus dataset dialog (whose
        /// choice is given in details), up to the workpaper's registration
        /// (WorkpaperService.UpdateDetails), which asks for the licence first.
        /// </summary>
        internal static async Task<ClientDetail> LoadFile(Excel.Application excel, FileSourcesViewModel viewModel, ConnectionSelectionDetails details)
        {
            // Username and password come from the view model, not from details, so the panel's
            // current sign-in is what reaches the connection service.
            var clientDetail = await viewModel.ConnectionService.GetClientDetails(details, viewModel.Username, viewModel.Password);

            UserActions.UpdateSoftwareDetails(excel.ActiveWorkbook, details.ConnectionService, details.ShowComparatives, details.ShowVariance,
                viewModel.Username, viewModel.Password, details.CirrusDatasetId, details.CirrusComparativeDatasetId);
            UserActions.UpdateClientDetails(excel.ActiveWorkbook, clientDetail);

            var workbook = excel.ActiveWorkbook;
            UserActions.UpdatePeriodDates(workbook, details.EndDate, details.StartDate);
            // The period goes both into the cells and into the workbook's in-memory config, so
            // code reading either one sees the same dates.
            AppState.GetWorkbookConfig(workbook).UpdatePeriod(details.EndDate, details.StartDate);
            // RefreshTrialBalance later reads this value back when the active service is a
            // PelvetroService.
            RangeUtils.UpdateRange(workbook, "Cl_XPAImportMode", viewModel.XpaImportMode, UpdateValueType.Value);
            return clientDetail;
        }

        /// <summary>
        /// UserActions.RefreshTrialBalance past its licence check, the Cirrus refresh dialog's
        /// choice given as fullRefresh.
        /// </summary>
        internal static async Task RefreshTrialBalance(Excel.Workbook workbook, bool fullRefresh = false)
        {
            var service = ConnectionService.GetActiveConnectionService(workbook);
            var fileId = RangeUtils.GetRangeValue(workbook, "Cl_FileId");
            var endDate = DateUtils.GetWorkbookEndDate(workbook);
            var beginningDate = DateUtils.GetWorkbookStartDate(workbook);
            var fetchComparatives = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareComparatives");
            var showVariance = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareVariance");

            // Each branch assigns this before the shared import, which is why no default value is
            // needed.
            IEnumerable<ITrialBalanceRow> trialBalances;
            if (service is CirrusService cirrusService)
            {
                var dataId = RangeUtils.GetRangeValue<string>(workbook, "Cl_DatasetId");
                var compareDataId = RangeUtils.GetRangeValue<string>(workbook, "Cl_ComparativeDatasetId");
                // The source for dataId is fetched before the trial balance is requested.
                await cirrusService.GetSource(dataId);
                trialBalances = await cirrusService.GetTrialBalance(fileId, beginningDate, endDate, dataId, compareDataId, true, fullRefresh);

                var taxonomy = await cirrusService.GetTaxonomy(fileId, dataId, beginningDate, endDate);
                // UpdateTaxonomy is non-public, so it is reached through reflection with arguments
                // in the order taxonomy, workbook. If it is renamed, GetMethod returns null and
                // Invoke throws a NullReferenceException.
                typeof(UserActions).GetMethod("UpdateTaxonomy", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { taxonomy, workbook });
            }
            else if (service is PelvetroService pelvetroService)
            {
                var importMode = RangeUtils.GetRangeValue<XpaImportMode>(workbook, "Cl_XPAImportMode");
                trialBalances = await pelvetroService.GetTrialBalance(fileId, beginningDate, endDate, importMode, true);
            }
            else
            {
                trialBalances = await service.GetTrialBalance(fileId, beginningDate, endDate, true);
            }

            // ToList runs the fetched sequence once, before the import starts writing to the
            // workbook.
            new TrialBalanceImport().ImportTrialBalance(workbook, trialBalances.ToList(), fetchComparatives, showVariance);
            RangeUtils.UpdateRange(workbook, "TrialBalance_LastImported", DateTime.Now, UpdateValueType.Date);
        }

        /// <summary>
        /// The trial balance area of Index between its format row and its end row, one row each.
        /// </summary>
        internal static List<IndexRow> ReadIndex(Excel.Workbook workbook)
        {
            var index = SheetUtils.GetSheetFromName(workbook, "Index");
            var area = RangeUtils.GetNamedRange(workbook, "TrialBalance");
            var rows = new List<IndexRow>();
            // Skips the area's first row (the format row) and its last row (the end row). For
            // example, with TrialBalance at A4:O6, Row is 4 and Rows.Count is 3, so only row 5 is
            // read.
            for (var row = area.Row + 1; row < area.Row + area.Rows.Count - 1; row++)
            {
                // A local function over the current row. Column numbers follow the Index header
                // order, from 2 (SortId) to 15 (Flag).
                object Cell(int column) => ((Excel.Range)index.Cells[row, column]).Value2;
                rows.Add(new IndexRow
                {
                    SortId = Cell(2)?.ToString().TrimStart('\''),
                    SortOrder = Cell(3),
                    Level = Cell(4)?.ToString(),
                    Mode = Cell(6)?.ToString(),
                    AccountName = Cell(8)?.ToString(),
                    Balance = Convert.ToDecimal(Cell(9) ?? 0),
                    Comparative = Convert.ToDecimal(Cell(10) ?? 0),
                    Expanded = Cell(13),
                    Notes = Cell(14)?.ToString(),
                    Flag = Cell(15)?.ToString(),
                    Hidden = Equals(((Excel.Range)index.Cells[row, 1]).EntireRow.Hidden, true)
                });
            }

            // Rows with an empty SortId cell are left out, such as unused rows between the format
            // and end rows.
            return rows.Where(r => r.SortId != null).ToList();
        }

        /// <summary>
        /// One row of the Index trial balance area. Blank Balance and Comparative cells read as 0.
        /// Hidden is true only when the row's Hidden value equals boxed true.
        /// </summary>
        internal class IndexRow
        {
            public string SortId { get; set; }
            public object SortOrder { get; set; }
            public string Level { get; set; }
            public string Mode { get; set; }
            public string AccountName { get; set; }
            public decimal Balance { get; set; }
            public decimal Comparative { get; set; }
            public object Expanded { get; set; }
            public string Notes { get; set; }
            public string Flag { get; set; }
            public bool Hidden { get; set; }

            /// <summary>
            /// A short form of the row: sort id, name, balance and comparative.
            /// </summary>
            public override string ToString() => $"{SortId} {AccountName} {Balance} {Comparative}";
        }
    }
}
