/*
 * Sets the worksheet's Tm_WorksheetTitle formula so the title tracks the index sheet. In trial
 * balance mode the Notes column is used, otherwise Title. For trial balance items a VLOOKUP keyed
 * on the Ref value is preferred, so the link follows the Ref value rather than a fixed cell, with
 * a direct cell reference as fallback. Protection is lifted for the write and restored in finally
 * on every path, including early returns.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workpapers.Next.Model;
using Mode = Workpapers.Next.Model.Mode;

namespace Workpapers.Next.Import.General
{
    public class LinkWorksheetTitle : IImportCommand
    {
		private readonly WorkbookConfig _config;
        private readonly List<ColumnInfo> _indexColumns;

        public LinkWorksheetTitle(WorkbookConfig config, List<ColumnInfo> indexColumns)
		{
			_config = config;
			_indexColumns = indexColumns;
		}

		public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
            bool isProtected = ws.ProtectContents;

			if(isProtected)
                ws.Unprotect();

			try
            {
                bool isTBMode = _config.ApplicationType.Mode == Mode.TrialBalance;
				var titleColumnName = isTBMode ? "Notes" : "Title";
				var titleColumnNumber = _indexColumns.GetColumnInt(titleColumnName);

				// Returning inside try still runs finally, so protection is restored.
				if(!titleColumnNumber.HasValue)
					return Task.CompletedTask;

                var row = selection.WorkpaperRecord.ExcelRow;

				string title = null;

				// Trial balance items sit one row below ExcelRow, and both formulas use that
				// adjusted row.
				if(isTBMode && selection.WorkpaperRecord.IsTrialBalanceItem)
				{
					row++;
                    // Falls back to the direct reference when there is no Ref column or the Ref
                    // cell is blank.
                    title = GetVlookupFormula(index, ws, titleColumnNumber.Value, row) ?? GetDirectFormula(index, titleColumnNumber.Value, row);
				}
				else
				{
                    title = GetDirectFormula(index, titleColumnNumber.Value, row);
				}
                ws.UpdateRange("Tm_WorksheetTitle", title, UpdateValueType.Formula);
            }
			finally
            {
                if(isProtected)
                    ws.ProtectSheet(true);
            }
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

        /// <summary>
        /// Builds a plain cross-sheet reference such as ='Index'!E12, quoting the sheet name so
        /// names with spaces parse.
        /// </summary>
        public string GetDirectFormula(Worksheet index, int col, int row) => $"='{index.Name}'!{col.ConvertToLetter()}{row}";

		/// <summary>
		/// Returns null when the Ref column is missing or its cell is empty, which tells the caller
		/// to use the direct formula.
		/// </summary>
		public string GetVlookupFormula(Worksheet index, Worksheet ws, int col, int row)
        {
            var refColumnNumber = _indexColumns.GetColumnInt("Ref");

			if(!refColumnNumber.HasValue)
				return null;

			Range refColumnCell = null;
            try
			{
				refColumnCell = index.Cells[row, refColumnNumber] as Range;
                string refValue = refColumnCell?.Value2?.ToString();

				if (string.IsNullOrEmpty(refValue))
					return null;

				// Refs that are not integers, or are stored as text through an apostrophe prefix
				// or the "@" format, are quoted so VLOOKUP matches text; e.g. 1.2 becomes "1.2",
				// while an integer 123 in a number cell stays bare to match a number.
				if (!int.TryParse(refValue, out _) || refColumnCell.PrefixCharacter?.ToString() == "'" || refColumnCell.NumberFormat?.ToString() == "@")
				{
					refValue = "\"" + refValue + "\"";
				}

				// The lookup column is counted from the Ref column; with Ref in column 2 and the
				// title in column 5, the index is 5 - 2 + 1 = 4.
				int vLookupIndex = col - refColumnNumber.Value + 1;
                return $"=VLOOKUP({refValue},Index!${refColumnNumber.Value.GetColumnLetter()}:${col.GetColumnLetter()},{vLookupIndex},0)";
            }
            finally
            {
                ComHelper.ReleaseCom(ref refColumnCell, "refColumnCell");
            }
        }
	}
}
