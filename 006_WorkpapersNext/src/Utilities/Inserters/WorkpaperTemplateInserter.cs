/*
 * Resolves the file path of the selected template worksheet, imports it and records it in the
 * index with the title, Links and Ref from the selection's own record. It then reports a usage
 * event and, outside trial balance mode, adds GL references. The import commands run before rows
 * and columns are shown or hidden. Errors are logged and rethrown, and the imported sheet is
 * released in every case.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Serilog;

using Workpapers.Next.Common;
using Workpapers.Next.Import;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;

namespace Workpapers.Next.Utilities.Inserters
{
    public class WorkpaperTemplateInserter : WorkpaperRecordInserter
    {
        protected override async Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            Worksheet importedWorksheet = null;
            try
            {
                string worksheetPath = await AppState.WorksheetRepository.GetWorksheetFilePathAsync(AppState.TemplatesHouse,
                                                                                              param.SelectionResult.TemplateDetailedWorkpaper);
                importedWorksheet = ImportService.Import(param.SelectionResult, worksheetPath, out _);

                // A null import throws InserterPreventReleaseException: the catch below logs and
                // rethrows it, and Insert then skips releasing index and wb.
                if (importedWorksheet == null)
                {
                    throw new InserterPreventReleaseException("Failed to open and import template worksheet");
                }

                param.WorkpaperRecord.SetTitle(param.Config.ApplicationType.Mode, param.SelectionResult.WorkpaperRecord.VisibleTitle);
                param.WorkpaperRecord.Links = param.SelectionResult.WorkpaperRecord.Links;
                param.WorkpaperRecord.Ref = param.SelectionResult.WorkpaperRecord.Ref;
                new WorkpaperRecordRepository(index).Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow);
                // Failures inside ReportAsync are logged there and do not abort the insert; a null
                // template makes the event invalid, so it is not sent.
                await UsageReporting.ReportAsync(new ImportTemplateWorksheetEvent(AppState.ProductNumber, param.SelectionResult.TemplateDetailedWorkpaper)
                                                    .AddAccountInfo(param.SelectionResult.WorkpaperRecord)
                                                    .AddSoftwareInfo(param.Config.GetSoftwareType(wb))
                                                    .AddEntityType(WorkbookConfig.GetEntityType(wb)));

                if (param.Config.ApplicationType.Mode != Mode.TrialBalance)
                {
                    Common.Utils.AddGLReferences(index, importedWorksheet, param.InsertRow);
                }

                await ImportService.RunCommands(param.SelectionResult, importedWorksheet, null);
                importedWorksheet.ShowHideRowsAndColumns();
            }
            catch (System.Exception ex)
            {
                // Other exceptions are logged here and again by Insert, which also releases index
                // and wb.
                Log.Logger.AddThreadDetails().Error(ex, "Error downloading and inserting workpaper template.");
                throw;
            }
            finally
            {
                ComHelper.ReleaseCom(ref importedWorksheet, nameof(importedWorksheet), false);
            }
        }
    }
}
