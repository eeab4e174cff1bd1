/*
 * Excel interop helpers used when inserting or rolling over workpapers. They locate where a
 * section ends in the index sheet, toggle sheet protection, copy named ranges from a prior-year
 * sheet into an imported one, and re-sort the trial balance. Every COM object taken from Excel is
 * released in a finally block through ComHelper.ReleaseCom, even when a step throws. Column
 * positions come from the index sheet's column info, looked up by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.AutoInserts
{
    public class AutoInsertUtils
    {
        /// <summary>
        /// Passed for optional COM arguments that should take Excel's defaults.
        /// </summary>
        internal static object Missing = System.Type.Missing;
        
        /// <summary>
        /// Returns the last row of the first contiguous block of index rows whose Mode cell reads
        /// "Add" plus the section. Example: for section B, with rows 5 to 7 holding AddB and row 8
        /// holding AddC, the scan collects 5, 6 and 7, stops at 8 and returns 7. Rows of the same
        /// section further down, after a gap, are never reached.
        /// </summary>
        public static int findLastRowInSection(string section, Worksheet destinationIndex)
        {
            Log.Debug("Finding last row for section {Section}", section);
            List<int> result = new List<int>();
            Range usedRange = null;
            try
            {
                List<ColumnInfo> columnInfo = destinationIndex.GetColumnInfo();
                usedRange = destinationIndex.UsedRange;
                for (int i = 1; i <= usedRange.Rows.Count; i++)
                {
                    Range b = destinationIndex.Cells[i, columnInfo.GetColumnInt("Mode")] as Range;
                    try
                    {
                        // Once a match has been seen, the first non-matching row ends the scan.
                        if ((string) b.Value == "Add" + section)
                        {
                            result.Add(b.Row);
                        }
                        else if (result.Count > 0)
                            break;
                    }
                    finally
                    {
                        // Each cell is released on every pass, whether it matched or not.
                        ComHelper.ReleaseCom(ref b, "range");
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref usedRange, "usedRange");
            }
            // No matching row means the section has no place in the index, so callers get an
            // exception instead of a row number.
            if (result.IsEmpty())
                throw new ArgumentException("Unable to find the $" + section + " section in the index.");

            return result.Max();
        }

        /// <summary>
        /// Always returns true; protecting goes through SheetUtils, and unprotecting passes no
        /// password.
        /// </summary>
        public static bool Protect(Worksheet sheet, bool protect)
        {
            if (protect)
                SheetUtils.ProtectSheet(sheet);
            else
                sheet.Unprotect(Missing);
            return true;
        }
        
        
        /// <summary>
        /// Copies the data behind each named range of importedSheet from the prior-year sheet found
        /// by originalRef and version. The record is marked as rolled over once any range imports.
        /// A range that fails is written to errorLog and the rest still run.
        /// </summary>
        public static void CopyRanges(Worksheet importedSheet, Workbook importWorkbook, string originalRef,
            Version importVersion, LogBuilder errorLog, WorkpaperRecord record)
        {
            Worksheet originalSheet = null;
            try
            {
                originalSheet = importWorkbook.GetSheetFromId(originalRef, importVersion);
                Importers importers = new Importers();
                Names names = importedSheet.Names;
                string[] rangeNames = new string[names.Count];
                try
                {
                    // COM collections are 1-based, hence i + 1. Names are kept without their sheet
                    // prefix; a name with no '!' is stored as empty and skipped below.
                    for (int i = 0; i < names.Count; i++)
                    {
                        Name nameObj = names.Item(i + 1, Missing, Missing);
                        try
                        {
                            string[] x = nameObj.Name.Split('!');
                            rangeNames[i] = x.Length > 1 ? x[1] : string.Empty;
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref nameObj, "nameObj");
                        }
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref names, "names");
                }

                // Puts every name starting with Dynamic first, then FixedList, then Single, then
                // the rest. Descending order on a bool puts true first, and ties keep their
                // collected order.
                foreach (string name in rangeNames.Where(name => !string.IsNullOrEmpty(name))
                    .OrderByDescending(name => name.StartsWith("Dynamic"))
                    .ThenByDescending(name => name.StartsWith("FixedList"))
                    .ThenByDescending(name => name.StartsWith("Single")))
                {
                    try
                    {
                        // Only the four prefixes below trigger an import; any other name passes
                        // through without effect.
                        if (name.StartsWith("DynamicList"))
                        {
                            importers.ImportDynamicList(originalSheet, importedSheet, name);
                            record.HasRolledOver = true;
                        }
                        else if (name.StartsWith("FixedList"))
                        {
                            importers.ImportFixedList(originalSheet, importedSheet, name);
                            record.HasRolledOver = true;
                        }
                        else if (name.StartsWith("SingleOB"))
                        {
                            importers.ImportSingle(originalSheet, importedSheet, name);
                            record.HasRolledOver = true;
                        }
                        else if (name.StartsWith("DynamicOB"))
                        {
                            importers.ImportDynamicBalances(originalSheet, importedSheet, name);
                            record.HasRolledOver = true;
                        }
                    }
                    catch (Exception e)
                    {
                        errorLog.AddError("Failed to roll over Range called " + name + " from " +
                                          importedSheet.Name + ", " + e.Message);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref originalSheet, "originalSheet");
            }
        }

        /// <summary>
        /// Sorts trial balance rows only when the application runs in trial balance mode. The
        /// workbook is recalculated first so the sort key cells hold current values.
        /// </summary>
        public static void ReorderTrialBalance(Workbook workbook, Worksheet index)
        {
            if (AppState.ApplicationType.Mode == Mode.TrialBalance)
            {
                AddinModule.CurrentInstance.ExcelApp.Calculate();
                Range TBRangeAll = null, TBRangeResize = null, TBRange = null;
                try
                {
                    List<ColumnInfo> columnInfo = index.GetColumnInfo();
                    TBRangeAll = workbook.GetNamedRange("TrialBalance");
                    // Drops the first and last rows of the named range by resizing to two fewer
                    // rows and then offsetting down one. Example: a 20-row range becomes its rows
                    // 2 to 19.
                    TBRangeResize = TBRangeAll.Resize[TBRangeAll.Rows.Count - 2, TBRangeAll.Columns.Count];
                    TBRange = TBRangeResize.Offset[1, Missing];

                    // Sorts by the index's SortOrder column, then by Level, both ascending,
                    // treating the first row as data rather than a header.
                    TBRange.Sort(TBRange.EntireRow.Columns[columnInfo.GetColumnInt("SortOrder")], XlSortOrder.xlAscending,
                        TBRange.EntireRow.Columns[columnInfo.GetColumnInt("Level")],
                        Missing, XlSortOrder.xlAscending,
                        Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo, Missing, Missing,
                        XlSortOrientation.xlSortColumns, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal,
                        XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);
                }
                finally
                {
                    ComHelper.ReleaseCom(ref TBRangeAll, "TBRangeAll");
                    ComHelper.ReleaseCom(ref TBRangeResize, "TBRangeResize");
                    ComHelper.ReleaseCom(ref TBRange, "TBRange");
                }
            }
        }
    }
}
