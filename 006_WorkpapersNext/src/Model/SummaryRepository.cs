/*
 * Rebuilds a workbook's summary sheet from its workpaper worksheets. RefreshSummary clears the
 * sheet and keeps the first record for each distinct Ref. For each worksheet-type record it walks
 * the rows of that sheet's CategoryNamesList range, and every non-empty category name becomes one
 * summary row. Values are placed by column name, so only columns that also appear on the summary
 * sheet are filled. The rows are pasted in one block from row 2. COM objects opened for a sheet
 * are released when that sheet is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Repositories;

namespace Workpapers.Next.Model
{
    public class SummaryRepository : IDisposable
    {
        private Workbook Workbook { get; set; }
        private Worksheet Sheet { get; set; }
        private WorkpaperRecordRepository wprRepo { get; set; }
        
        public SummaryRepository(Workbook workbook)
        {
            Workbook = workbook;
            Sheet = Workbook.GetSheetFromName("HNSW_Summary");
            wprRepo = new WorkpaperRecordRepository(Workbook);
        }

        public void RefreshSummary(bool disposeOnceDone)
        {
            Sheet.DeleteWorksheetRows(1);

            // DistinctBy keeps the first record read for each Ref, so a repeated sheet id
            // contributes its rows once.
            var wpRecords = wprRepo.ReadAll().DistinctBy(r => r.Ref);

            var summaryCols = Sheet.GetColumnInfo().Where(c => !string.IsNullOrEmpty(c.Name)).ToList();

            List<object[]> rowArrays = new List<object[]>();

            foreach (var wpr in wpRecords)
            {
                if (wpr.WPType.GetRefFromType() != ReferenceType.Worksheet) continue;

                Worksheet wpSheet = null;
                Range namedRange = null;
                Range cells = null;
                try
                {
                    wpSheet = Workbook.GetSheetFromId(wpr.Ref);
                    // A record whose id resolves to no sheet is skipped. The continue still runs
                    // the finally block.
                    if (wpSheet == null) continue;
                    var wpSheetCols = wpSheet.GetColumnInfo().Where(c => !string.IsNullOrEmpty(c.Name)).ToList();
                    namedRange = wpSheet.GetNamedRange("CategoryNamesList");
                    cells = wpSheet.Cells;

                    if (namedRange != null)
                        for (int row = namedRange.Row; row <= namedRange.Row + namedRange.Rows.Count - 1; row++)
                        {
                            // Each array has one slot per named summary column, so all arrays
                            // share the equal length Create2DArray requires.
                            var rowArray = new object[summaryCols.Count()];
                            
                            string summaryCategoryName = null;
                            var cell = cells[row, namedRange.Column] as Range;
                            if (cell != null)
                            {
                                summaryCategoryName = cell.Value2?.ToString();
                                ComHelper.ReleaseCom(ref cell, "cell");
                            }

                            if (!string.IsNullOrEmpty(summaryCategoryName))
                            {
                                AssignValueInArray(rowArray, summaryCols, "CategoryName", summaryCategoryName);
                                AssignValueInArray(rowArray, summaryCols, "WorkpaperName", wpr.VisibleTitle);
                                AssignValueInArray(rowArray, summaryCols, "SheetId", wpr.Ref);
                                AssignValueInArray(rowArray, summaryCols, "Template", wpr.Template);
                                // SumCriteria joins category and template; for example, "Rent" and
                                // "T12" give "Rent_T12".
                                AssignValueInArray(rowArray, summaryCols, "SumCriteria", $"{summaryCategoryName}_{wpr.Template}");

                                foreach (var c in wpSheetCols)
                                {
                                    // Workpaper sheet columns whose names are absent from the
                                    // summary sheet are dropped, because AssignValueInArray
                                    // ignores unknown names.
                                    AssignValueInArray(rowArray, summaryCols, c.Name, wpSheetCols.GetColumnValue(c.Name, wpSheet, row));
                                }
                                
                                rowArrays.Add(rowArray);
                            }
                        }
                } catch (Exception)
                {
                }
                finally
                {
                    ComHelper.ReleaseCom(ref cells, "cells");
                    ComHelper.ReleaseCom(ref namedRange, "namedRange");
                    ComHelper.ReleaseCom(ref wpSheet, "sheet");
                }
            }

            // The paste is skipped when there are no rows, since Create2DArray reads arrays[0].
            if (rowArrays.Any()) Sheet.PasteArrayIntoRange(2, 1, Create2DArray(rowArrays));


            // After disposing, Sheet and Workbook are null, so this instance cannot refresh again.
            if (disposeOnceDone) Dispose();
        }

        private void AssignValueInArray(object[] array, List<ColumnInfo> columns, string columnName, object columnValue)
        {
            try
            {
                var index = columns.GetColumnInt(columnName);
                // The position is used 1-based, hence the minus one. A null position leaves the
                // slot empty.
                if (index != null) array[index.Value - 1] = columnValue;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Copies equal-length rows into a rectangular array for a single paste; for example, three
        /// rows of five values give a [3,5] array. A row of another length throws
        /// ArgumentException.
        /// </summary>
        T[,] Create2DArray<T>(IList<T[]> arrays)
        {
            var primaryLength = arrays[0].Length;
            var ret = new T[arrays.Count, primaryLength];

            for (var i = 0; i < arrays.Count; i++)
            {
                var current = arrays[i];
                if (current.Length != primaryLength) throw new ArgumentException("All arrays must be the same length");

                for (var j = 0; j < primaryLength; j++)
                {
                    ret[i, j] = current[j];
                }
            }
            return ret;
        }

        public void Dispose()
        {
            if (Sheet != null)
            {
                // The properties are copied to locals because ReleaseCom takes a ref argument.
                // They are then set to null so a second Dispose skips them.
                var sheet = Sheet;
                ComHelper.ReleaseCom(ref sheet, "Sheet");
                Sheet = null;
            }
            
            if (Workbook != null)
            {
                var workbook = Workbook;
                ComHelper.ReleaseCom(ref workbook, "Workbook");
                Workbook = null;
            }

            wprRepo?.Dispose();
        }
    }
}
