/*
 * Makes the index sheet's ChecklistCount cell for the selected workpaper a formula that refers to
 * the worksheet's Tm_ChecklistItems name, so the index shows the checklist count live. Import and
 * link both run the same step; removal does nothing. Each missing piece (the name, the index
 * column, the cell) is logged at debug level and skipped without error. Both COM objects are
 * released in nested finally blocks, which also run on the early returns.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;

namespace Workpapers.Next.Import.General
{
    public class SetWorkpaperChecklistCount : IImportCommand
    {
		private readonly WorkbookConfig _config;
        private readonly List<ColumnInfo> _indexColumns;

        public SetWorkpaperChecklistCount(WorkbookConfig config, List<ColumnInfo> indexColumns)
		{
			_config = config;
			_indexColumns = indexColumns;
		}

		public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			// Import and link share one step, so a linked sheet gets the same index formula as an
			// imported one.
			return LinkChecklistRangeToIndex(index, ws, selection);
        }

		public Task RunOnLink(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			return LinkChecklistRangeToIndex(index, ws, selection);
		}

        public Task RunOnRemoval(Worksheet index, Worksheet worksheet, WorkpaperSelectionResult selectionResult, string sortId)
        {
			return Task.CompletedTask;
		}

		private Task LinkChecklistRangeToIndex(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			Name countName = ws.GetName("Tm_ChecklistItems");
            try
            {
				if(countName == null)
				{
					Log.Debug($"Link Checklist: Unable to find checklist items in sheet {ws.Name}.");
					return Task.CompletedTask;
				}

				var checklistCountColumnNumber = _indexColumns.GetColumnInt("ChecklistCount");

				if(!checklistCountColumnNumber.HasValue)
				{
					Log.Debug("Link Checklist: Unable to find index column for workpaper checklist count.");
                    return Task.CompletedTask;
				}

				var row = selection.WorkpaperRecord.ExcelRow;

				// As elsewhere, trial balance items are written one row below ExcelRow.
				if(selection.WorkpaperRecord.IsTrialBalanceItem)
					row++;

				var countCell = index.Cells[row, checklistCountColumnNumber] as Range;

				if(countCell == null)
				{
                    Log.Debug("Link Checklist: Index cell with checklist is not a range.");
					return Task.CompletedTask;
				}

				try
                {
				    // The formula names the worksheet's Tm_ChecklistItems name instead of copying
				    // its value, so the index cell recalculates when the checklist changes.
				    countCell.Formula = "=" + countName.Name;
                }
                finally
                {
                    ComHelper.ReleaseCom(ref countCell, "range");
                }

            }
			finally
            {
                // Runs on every exit, including the early returns, and handles a null countName.
                ComHelper.ReleaseCom(ref countName, "countName");
            }
			return Task.CompletedTask;
        }

    }
}
