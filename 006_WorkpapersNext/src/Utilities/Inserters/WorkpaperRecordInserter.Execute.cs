/*
 * Inserts a workpaper record into the index worksheet. The public Execute takes the workbook from
 * the target sheet's parent and builds InserterParams from the selection. It then hands those
 * params to the subclass's Execute, activates the index and selects the new row's title or notes
 * cell. In the finally block, the index and workbook COM references are released and the
 * workbook's named ranges are reloaded, even when insertion throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;
using Range = Microsoft.Office.Interop.Excel.Range;
using static Workpapers.Next.Common.AppState;

namespace Workpapers.Next.Utilities.Inserters
{
    public abstract partial class WorkpaperRecordInserter
    {
        public async Task Execute(WorkpaperSelectionResult selectionResult)
        {
            Workbook wb = null;
            Worksheet index = null;
            bool preventRelease = false;
            try
            {
                wb = selectionResult.TargetSheet.Parent as Workbook;
                index = selectionResult.TargetSheet;

                var param = GetInitialParams(selectionResult, wb, index);

                await Execute(param, wb, index);

                PostActions(param, index);
            }
            catch (InserterPreventReleaseException)
            {
                // A subclass throws this to keep the index reference alive: the exception is
                // swallowed, PostActions is skipped and index is not released. Any other exception
                // still propagates after the finally block runs.
                preventRelease = true;
            }
            finally
            {
                if (!preventRelease)
                {
                    ComHelper.ReleaseCom(ref index, nameof(index));
                }

                // This must run before wb is released, because it still needs the live workbook
                // reference.
                LoadNamedRangesForWorkbook(wb);
                ComHelper.ReleaseCom(ref wb, nameof(wb));
            }

        }

        protected abstract Task Execute(InserterParams param, Workbook workbook, Worksheet index);

        protected InserterParams GetInitialParams(WorkpaperSelectionResult selectionResult, Workbook workbook, Worksheet index)
        {
            var columns = index.GetColumnInfo();
            var config = AppState.GetWorkbookConfig(workbook);

            bool isTrialBalance = config.ApplicationType.Mode == Mode.TrialBalance;

            int insertRow = selectionResult.Target.Row;
            int firstRow = 2;

            // Only trial balance items in trial balance mode shift both rows down by one: a target
            // at row 10 gives insertRow 11 and firstRow 3.
            if (isTrialBalance && selectionResult.WorkpaperRecord.IsTrialBalanceItem)
            {
                insertRow++;
                firstRow++;
            }

            var workpaperRecord = new WorkpaperRecord
            {
                WPType = selectionResult.WorkpaperType,
                Links = Utils.GetLinksText(index, selectionResult.Section),
                Commands = selectionResult.WorkpaperRecord.Commands,
                ExcelRow = insertRow,
            };

            if (selectionResult.TemplateDetailedWorkpaper != null)
            {
                // For starter version 2.2 or later, the title comes from the detailed template's
                // DefaultWorksheetName; for earlier versions, the template is cast to the
                // ultra-light DTO and its Title is used.
                workpaperRecord.SetTitle(config.ApplicationType.Mode, config.StarterVersion >= new Version(2, 2) ? 
                    (selectionResult.TemplateDetailedWorkpaper as WorkpaperTemplateDetailed).DefaultWorksheetName :
                    ((WorkpaperRecordTemplateUltraLightDto)selectionResult.TemplateDetailedWorkpaper).Title);
                workpaperRecord.Template = selectionResult.TemplateDetailedWorkpaper.TemplateId;
            }

            workpaperRecord.Mode = "Add" + selectionResult.Section;
            // Only a single-instance roll-over option gives "O"; any other option, or no template
            // at all, gives "P".
            workpaperRecord.RollOver = selectionResult.TemplateDetailedWorkpaper?.RollOverOption == DTOs.Enums.RollOverOption.SingleInstance ? "O" : "P";

            if (isTrialBalance)
            {
                // SortId is copied from the selected record only in trial balance mode.
                workpaperRecord.SortId = selectionResult.WorkpaperRecord.SortId;
            }

            return new InserterParams(selectionResult, workpaperRecord, config, insertRow, firstRow, columns);
        }

        protected void PostActions(InserterParams param, Worksheet index)
        {
            index.Activate();

            SelectTitleColumn(param, index);

            if (param.Config.ApplicationType.Mode == Mode.TrialBalance)
            {
                UserActions.ExpandCollapse(param.SelectionResult.Target, true);
            }
        }
        private void SelectTitleColumn(InserterParams param, Worksheet index)
        {
            // Trial balance mode targets the Notes column and other modes the Title column; if
            // that column is absent, nothing is selected.
            int? titleColumn = param.Config.ApplicationType.Mode == Mode.TrialBalance ? param.Columns.GetColumnInt("Notes") : param.Columns.GetColumnInt("Title");
            if (!titleColumn.HasValue)
            {
                return;
            }

            Range range = null;
            try
            {
                range = index.Cells[param.InsertRow, titleColumn] as Range;
                range?.Select();
            }
            catch (Exception ex)
            {
                // A failed selection is only logged and not rethrown, so the insertion itself
                // still counts as successful.
                Log.Warning(ex, "Error attempting to select Title/Notes column");
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, nameof(range));
            }
        }
    }
}
