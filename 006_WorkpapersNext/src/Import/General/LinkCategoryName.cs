/*
 * Points the worksheet's Tm_CategoryList named range at the index sheet's Title cell in the
 * selected record's row, so the category name follows the index. Column positions are re-read from
 * the index sheet on each call. A protected sheet is unprotected for the write and reprotected on
 * every exit path, including when the named range is missing.
 */
using Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.General
{
	public class LinkCategoryName:IImportCommand
	{
		public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			var indexColumns = RangeUtils.GetColumnInfo(index);
            var titleColumnNumber = RangeUtils.GetColumnInt(indexColumns, "Title");

			if(!titleColumnNumber.HasValue)
				return Task.CompletedTask;

			bool isProtected = ws.ProtectContents;

			if(isProtected)
				ws.Unprotect();

			Range rng = ws.GetNamedRange("Tm_CategoryList");

			if (rng == null)
			{
				// Reprotect here because this early return bypasses the finally block below.
				if(isProtected)
					ws.ProtectSheet(true);
				return Task.CompletedTask;
			}

			try
			{
			    // Uses ExcelRow unchanged, with no trial balance row adjustment.
			    rng.Formula = $"='{index.Name}'!{titleColumnNumber.ConvertToLetter(true)}{selection.WorkpaperRecord.ExcelRow}";
			}
			finally
            {
                ComHelper.ReleaseCom(ref rng, "range");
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
	}
}
