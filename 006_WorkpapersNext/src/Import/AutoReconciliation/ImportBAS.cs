/*
 * Fetches BAS records for the workbook's file, start date and configured period from the
 * workbook's active connection service, then writes each record to the worksheet. Only import does
 * work; link and removal return already-completed tasks. The workbook COM reference taken from the
 * sheet's parent is released in the finally block, so it is freed whether the fetch succeeds or
 * throws.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Import.Utilities;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workpapers.Central.Model.GST;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.AutoReconciliation
{
    public class ImportBAS : IImportCommand
    {
		private readonly WorkbookConfig _config;

		public ImportBAS(WorkbookConfig config)
		{
			_config = config;
		}

		public async Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
		{
			Workbook wb = null;

			try
            {
                wb = ws.Parent as Workbook;
				var fileId = wb.GetRangeValue("Cl_FileId");
				var startDate = DateUtils.GetWorkbookStartDate(wb);
                List<BAS> basItems = await ConnectionService.GetActiveConnectionService(wb).GetBAS(fileId, startDate, _config.Period);

				// A null list writes nothing; fetch errors are not caught here and reach the
				// caller.
				if(basItems != null)
				{
					foreach(BAS bas in basItems)
					{
						// Each record is written together with its FiscalMonth, so each month's
						// record goes through its own write call.
						new ModelRepository(ws).WriteObject(bas, bas.FiscalMonth);
					}
				}
			}
			finally
            {
                ComHelper.ReleaseCom(ref wb, "wb");
            }
		}

		public Task RunOnLink(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			return Task.CompletedTask;
		}

        public Task RunOnRemoval(Worksheet index, Worksheet worksheet, WorkpaperSelectionResult selectionResult, string sortId)
        {
			return Task.CompletedTask;
		}
	}
}
