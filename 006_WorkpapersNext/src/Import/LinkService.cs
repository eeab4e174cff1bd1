/*
 * Finds the workbook's Index sheet and a target sheet and runs the link-stage commands for a
 * selected workpaper through CommandRunner, showing a status bar message meanwhile.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;

namespace Workpapers.Next.Import
{
    public static partial class LinkService
    {
        public static async Task RunCommands(Model.WorkpaperSelectionResult selectionResult, Workbook wb, string sheetNameId, bool useSheetName = true)
        {
            AppState.SetStatusBar("Linking worksheet data...");
            Worksheet index = null;
            Worksheet ws = null;
            try
            {
                index = wb.GetSheetFromName("Index");
                // sheetNameId is a sheet name when useSheetName is true and a sheet id otherwise.
                ws = useSheetName ? wb.GetSheetFromName(sheetNameId) : wb.GetSheetFromId(sheetNameId);
                var cmd = new CommandRunner(index, ws, AppState.GetWorkbookConfig(wb));
                await cmd.RunLinkCommands(selectionResult);
            }
            finally
            {
                // Both sheets are released and the status bar cleared even when lookup or linking
                // throws.
                ComHelper.ReleaseCom(ref ws, "ws");
                ComHelper.ReleaseCom(ref index, "index");
                AppState.ClearStatusBar();
            }
        }
    }
}
