/*
 * Finds every name on the worksheet whose final part starts with Tm_Recalculate and re-enters each
 * referenced cell's formula so Excel recalculates it. The sheet is unprotected around the loop and
 * reprotected afterwards. Each Name COM object is released after its check, the Names collection
 * after the loop, and each range inside RecalculateCells, which takes ownership of the range it
 * receives.
 */
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Linq;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.General
{
    public class RecalculateNamedRange : IImportCommand
    {
        public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
            bool isProtected = ws.ProtectContents;

            if (isProtected)
                ws.Unprotect();

            Names names = ws.Names;
            try
            {
                // Excel collections are 1-based, hence Item(i + 1).
                for (int i = 0; i < names.Count; i++)
                {
                    Name namedRange = names.Item(i + 1);
                    try
                    {
                        // Sheet-scoped names read as Sheet!Name, so only the text after the last
                        // '!' is tested; a workbook-level name has no '!' and is tested whole.
                        var pathArray = namedRange.Name.Split('!');
                        var name = pathArray.Last();

                        if (name.StartsWith("Tm_Recalculate"))
                        {
                            RecalculateCells(namedRange.RefersToRange);
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref namedRange, "name");
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names");
            }
            if (isProtected)
                ws.ProtectSheet(true);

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
        /// Releases the range it is given in finally, so callers must not use it afterwards.
        /// </summary>
        private void RecalculateCells(Range range)
        {
            try
            {
                // Cells are also 1-based; a 3-cell range visits Cells[1] to Cells[3].
                for (int i = 0; i < range.Cells.Count; i++)
                {
                    Range cell = (Range)range.Cells[i + 1];
                    try
                    {
                        // Writing the R1C1 formula text back through FormulaR1C1 re-enters it, so Excel
                        // parses and recalculates each cell.
                        cell.FormulaR1C1 = cell.FormulaR1C1;
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref cell, "cell");
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range");
            }
        }
    }
}
