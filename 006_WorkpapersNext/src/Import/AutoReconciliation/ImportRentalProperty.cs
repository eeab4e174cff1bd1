/*
 * Fetches rental property details for one workpaper and writes them to the worksheet. Unlike the
 * other auto-reconciliation imports, the request is keyed by the selected record's SortId as well
 * as the file id and period, so each rental workpaper gets its own property. Link and removal do
 * nothing; the workbook COM reference is released in finally.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Import.Utilities;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using System.Threading.Tasks;
using Workpapers.Central.Model.Rental;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.AutoReconciliation
{
    public class ImportRentalProperty : IImportCommand
    {
        private readonly WorkbookConfig _config;

        public ImportRentalProperty(WorkbookConfig config)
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
                var info = await ConnectionService.GetActiveConnectionService(wb).GetRentalProperty(fileId, selection.WorkpaperRecord.SortId, _config.Period);

                // A null result writes nothing; fetch exceptions are not caught here.
                if (info != null)
                {
                    new ModelRepository(ws).WriteObject(info);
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
