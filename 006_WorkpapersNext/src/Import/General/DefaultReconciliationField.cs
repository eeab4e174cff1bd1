/*
 * In trial balance mode, fills the index row's ReconcileTo cell with the worksheet's reconcile
 * name when the sheet defines exactly one. The value written to Excel is sanitised, while the
 * in-memory record gets the raw name and the rec-field cache is refreshed from that record. Every
 * missing precondition ends the import silently with a completed task; link and removal do
 * nothing.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mode = Workpapers.Next.Model.Mode;

namespace Workpapers.Next.Import.General
{
    public class DefaultReconciliationField : IImportCommand
    {
		private readonly WorkbookConfig _config;
        private readonly List<ColumnInfo> _indexColumns;

        public DefaultReconciliationField(WorkbookConfig config, List<ColumnInfo> indexColumns)
		{
			_config = config;
			_indexColumns = indexColumns;
		}

		public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			if(_config.ApplicationType.Mode != Mode.TrialBalance)
				return Task.CompletedTask;

			var names = SheetUtils.GetReconcileNamesFromSheet(ws);

			// Zero names, or two or more, leave the choice to the user and write nothing.
			if (names.Length != 1)
				return Task.CompletedTask;

            var reconcileColumnNumber = _indexColumns.GetColumnInt("ReconcileTo");
			var row = selection.WorkpaperRecord.ExcelRow;

			// Trial balance items keep their data one row below ExcelRow; e.g. ExcelRow 10 becomes
			// row 11.
			if(selection.WorkpaperRecord.IsTrialBalanceItem)
				row++;

			if(!reconcileColumnNumber.HasValue)
                return Task.CompletedTask;

            var range = index.Cells[row, reconcileColumnNumber] as Range;

            if(range == null)
                return Task.CompletedTask;

            try
            {
                range.Value2 = ValueSanitiser.Sanitise(names[0]);
            }
            finally
            {
                // The cell is released even if the write throws, but the record and cache are then
                // not updated.
                ComHelper.ReleaseCom(ref range, "range");
            }
            // The record and cache are updated only after the cell write succeeds.
            selection.WorkpaperRecord.ReconcileTo = names[0];
			AppState.UpdateRecFieldCache(selection.WorkpaperRecord);
			return Task.CompletedTask;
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
