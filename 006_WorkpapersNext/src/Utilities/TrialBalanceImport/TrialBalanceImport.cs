/*
 * Replaces the trial balance rows on a workbook's "Index" sheet with new rows through Excel
 * interop, carrying each account's notes, flag and expanded state across the refresh.
 * ImportTrialBalance first writes a hidden backup sheet, then Initialise resolves column
 * positions, and GetTrialBalanceRange finds the data rows inside the "TrialBalance" named range.
 * The import then sorts, deletes, reinserts, pastes, formats and re-sorts those rows, and finally
 * hides collapsed group totals. The column properties and Columns are static, so every instance
 * shares them and they hold whatever the latest Initialise read. Decommission runs last, even on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using XlSortMethod = Microsoft.Office.Interop.Excel.XlSortMethod;
using static Workpapers.Next.Common.ExtensionUtils;
using static Workpapers.Next.Common.RangeUtils;
using static Workpapers.Next.Common.ReflectionUtils;
using static Workpapers.Next.Common.SheetUtils;

namespace Workpapers.Next.Utilities.TrialBalanceImport
{
    public class TrialBalanceImport
    {
        /// <summary>
        /// Set at the start of ImportTrialBalance and cleared by Decommission, so it is valid only
        /// during one import.
        /// </summary>
        Workbook _workbook;
        Worksheet _indexSheet;

        /// <summary>
        /// Import is refused unless the application is in TrialBalance mode.
        /// </summary>
        static bool IsUsable => AppState.ApplicationType.Mode == Model.Mode.TrialBalance;

        /// <summary>
        /// Sheet column numbers, used directly as Columns[] indexes; 0 stands for a column the
        /// Index sheet does not define.
        /// </summary>
        static int ColSortId { get; set; }
        static int ColSortOrder { get; set; }
        static int ColLevel { get; set; }
        static int ColLinks { get; set; }
        static int ColBalance { get; set; }
        static int ColComparatives { get; set; }
        static int ColVariance { get; set; }
        static int ColVariancePercentages { get; set; }
        /// <summary>
        /// Left null when the column is absent; PasteList treats null like 0 and skips the write.
        /// </summary>
        static int? ColExpanded { get; set; }
        static int ColNotes { get; set; }
        static int? ColFlag { get; set; }

        /// <summary>
        /// Kept so ReadRow can map columns to AccountData fields in the collapse pass.
        /// </summary>
        static List<ColumnInfo> Columns { get; set; }

        /// <summary>
        /// Must run before anything reads the column properties. SortId, SortOrder, Level, Links,
        /// Balance and Comparatives are required and throw when missing, while Notes, Variance and
        /// VariancePercentages fall back to 0.
        /// </summary>
        void Initialise()
        {
            _indexSheet = _workbook.GetSheetFromName("Index", false);
            Columns = GetColumnInfo(_indexSheet);

            ColSortId = GetColumnInt(Columns, "SortId") ?? 0;
            ColSortOrder = GetColumnInt(Columns, "SortOrder") ?? 0;
            ColLevel = GetColumnInt(Columns, "Level") ?? 0;
            ColLinks = GetColumnInt(Columns, "Links") ?? 0;
            ColBalance = GetColumnInt(Columns, "Balance") ?? 0;
            ColComparatives = GetColumnInt(Columns, "Comparatives") ?? 0;
            ColVariance = GetColumnInt(Columns, "Variance") ?? 0;
            ColVariancePercentages = GetColumnInt(Columns, "VariancePercentages") ?? 0;
            ColExpanded = GetColumnInt(Columns, "Expanded");
            ColNotes = GetColumnInt(Columns, "Notes") ?? 0;
            ColFlag = GetColumnInt(Columns, "Flag");

            if (ColSortId == 0 || ColSortOrder == 0 || ColLevel == 0 || ColLinks == 0 || ColBalance == 0 ||
                ColComparatives == 0)
                throw new Exception(
                    "Workpaper columns are not correctly setup to be able to import a trial balance successfully.");
        }

        /// <summary>
        /// Releases the index sheet COM reference; the workbook is only dropped, since the caller
        /// owns it.
        /// </summary>
        void Decommission()
        {
            _workbook = null;
            ComHelper.ReleaseCom(ref _indexSheet, "Sheet");
        }

        /// <summary>
        /// Drops the first and last rows of the named range. Example: a named range over rows 10–20
        /// (11 rows) is resized to 9 rows and offset down one, giving rows 11–19. The named range
        /// needs at least three rows, because Excel rejects a resize to zero rows. It is fetched
        /// again after each insert so the result reflects the grown range.
        /// </summary>
        Range GetTrialBalanceRange()
        {
            Range TBRangeAll = null;
            Range TBRangeResize = null;

            try
            {
                TBRangeAll = GetNamedRange(_workbook, "TrialBalance");
                TBRangeResize = TBRangeAll.Resize[TBRangeAll.Rows.Count - 2, TBRangeAll.Columns.Count];
                var TBRange = TBRangeResize.Offset[1];

                return TBRange;
            }
            finally
            {
                // Only the intermediate ranges are released; the returned range belongs to the
                // caller.
                ComHelper.ReleaseCom(ref TBRangeAll, "TBRangeAll");
                ComHelper.ReleaseCom(ref TBRangeResize, "TBRangeResize");
            }
        }
        public void ImportTrialBalance(Workbook workbook, List<ITrialBalanceRow> trialBalance, bool showComparatives = false, bool showVariance = false)
        {
            if (!IsUsable)
                throw new Exception("The current Excel file is not a valid Workpaper for importing a trial balance");

            // The backup runs before the empty check, so an empty list still leaves a backup sheet
            // holding headers only.
            CreateBackupCopy(workbook, trialBalance);

            _workbook = workbook;
            // Copies the list, so the caller's list is not enumerated again.
            trialBalance = trialBalance.ToList();

            // With no rows the sheet is left untouched, and Initialise and Decommission never run.
            if (trialBalance.IsEmpty())
            {
                return;
            }

            Range TBRange = null;
            Range pasteRange = null;
            Range insertRange = null;
            Initialise();

            try
            {
                object missing = System.Type.Missing;
                object[,] pasteArray = null;
                // One lambda per pasted column, written left to right starting one column right of
                // the range's first column. The apostrophe keeps the Id as text in Excel. The last
                // column is the variance, e.g. current 150 and comparative 100 give 50.
                var operations = new List<Func<ITrialBalanceRow, object>>()
                    {
                        l => "'" + l.Id,
                        l => l.SortOrder,
                        l => l.Level,
                        l => l.Format,
                        l => "Add" + l.Section,
                        l => l.Commands,
                        l => l.AccountName,
                        l => l.CurrentBalance,
                        l => l.ComparativeBalance,
                        l => (l.CurrentBalance - l.ComparativeBalance)
                    };

                // Adds an eleventh column only when the sheet has a variance percentage column; a
                // comparative of 0 yields 0 instead of dividing by zero.
                if (!ColVariancePercentages.IsNullOrZero())
                    operations.Add(l => l.ComparativeBalance != 0 ? (l.CurrentBalance - l.ComparativeBalance) / l.ComparativeBalance : 0);

                // One array row per trial balance line and one array column per operation.
                pasteArray = trialBalance.To2DArray(operations.ToArray());

                TBRange = GetTrialBalanceRange();

                // Read before any rows are deleted, so the old notes, flags and expanded states
                // can be restored onto the new rows.
                var indexSheetAccounts = _indexSheet.ReadAll<AccountData>("SortId");
                indexSheetAccounts = indexSheetAccounts.Where(c => c.CanHaveData).ToList();

                TBRange.EntireRow.Hidden = false; // Make sure sorting is not hidden before we do a refresh.
                try
                {
                    // Sorting by Level groups the rows so that everything above the first level
                    // "100" row can be removed in one block; a single row needs no sort.
                    if (TBRange.Rows.Count > 1)
                        TBRange.Sort(
                            TBRange.EntireRow.Columns[ColLevel],
                            XlSortOrder.xlAscending,
                            missing, missing,
                            XlSortOrder.xlAscending, missing,
                            XlSortOrder.xlAscending,
                            XlYesNoGuess.xlNo,
                            missing, missing,
                            XlSortOrientation.xlSortColumns,
                            XlSortMethod.xlPinYin,
                            XlSortDataOption.xlSortNormal,
                            XlSortDataOption.xlSortNormal,
                            XlSortDataOption.xlSortNormal);
                }
                catch (COMException e)
                {
                    // Excel cannot sort ranges containing merged cells, so that COM failure
                    // becomes an actionable message.
                    if (e.Message.Contains("Merge", StringComparison.OrdinalIgnoreCase))
                        throw new Exception("Please remove any merged cells in the trial balance area of the Index Worksheet, then try again.", e);
                    throw;
                }

                Range TBLevels = null;
                Range deleteRange = null;
                Range r = null;
                Range deleteRow = null;
                try
                {
                    // The column index is relative to TBRange. Example: a range starting in column
                    // 2 with ColLevel 4 gives relative column 3, which is sheet column 4.
                    TBLevels = TBRange.Columns[ColLevel - TBRange.Column + 1] as Range;
                    r = FindSubRange(TBLevels, "100", true, false);

                    // Deletes only when the match lies below the first row and inside the range.
                    // Example: range rows 11–19 with "100" found at row 15 deletes rows 11:14. A
                    // match on the first row deletes nothing.
                    if (r != null && TBRange.Row < r.Row && r.Row <= (TBRange.Row + TBRange.Rows.Count - 1))
                    {
                        deleteRange = _indexSheet.Range[$"{TBRange.Row}:{r.Row - 1}"];
                        deleteRow = deleteRange.EntireRow;
                        deleteRow.Delete();
                    }

                    // if no balance sheet, look for no total profit...
                    if (r == null || r.Row > TBRange.Row + TBRange.Rows.Count - 1)
                    {

                        // if there are more than, assume there is 3 existing accounts that can be deleted - 1 total row etc...
                        if (TBRange.Rows.Count > 3)
                        {
                            // Deletes every row except the last one. Example: range rows 11–19
                            // deletes rows 11:18 and keeps row 19.
                            deleteRange = _indexSheet.Range[$"{TBRange.Row}:{TBRange.Row + TBRange.Rows.Count - 2}"];
                            deleteRow = deleteRange.EntireRow;
                            deleteRow.Delete();
                        }
                    }
                }
                catch (Exception e)
                {
                    // The address of the range being deleted goes into the message to show which
                    // rows failed.
                    throw new Exception(
                        $"Failed to delete existing accounts, delete range is {deleteRange?.Address}, {e.GetBestMessage()}");
                }
                finally
                {
                    if (deleteRow != null)
                        ComHelper.ReleaseCom(ref deleteRow, "deleteRow");
                    if (deleteRange != null)
                        ComHelper.ReleaseCom(ref deleteRange, "deleteRange");
                    if (r != null)
                        ComHelper.ReleaseCom(ref r, "r");
                    ComHelper.ReleaseCom(ref TBLevels, "TBLevels");
                }

                // Inserts one blank row per new line at the top of the range; the rows fall inside
                // the named range, which grows with them.
                insertRange = _indexSheet.Range[$"{TBRange.Row}:{TBRange.Row + pasteArray.GetLength(0) - 1}"];
                insertRange.Insert();
                ComHelper.ReleaseCom(ref insertRange, "insertRange");

                // Row 4 of the Index sheet is the formatting template, copied onto every inserted
                // row.
                var headerRow1 = _indexSheet.Range["4:4"];
                headerRow1.EntireRow.Copy();
                // Fetched again so the range includes the inserted rows.
                TBRange = GetTrialBalanceRange();

                insertRange = _indexSheet.Range[$"{TBRange.Row}:{TBRange.Row + pasteArray.GetLength(0) - 1}"];
                insertRange.Rows.EntireRow.PasteSpecial(XlPasteType.xlPasteAllMergingConditionalFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone);
                insertRange.Rows.EntireRow.Hidden = false;
                ComHelper.ReleaseCom(ref insertRange, "insertRange");

                // Fetched again before pasting. Example: a range starting at B11 with 20 lines and
                // 10 columns gives a paste area of C11:L30.
                TBRange = GetTrialBalanceRange();
                pasteRange = TBRange.Resize[1, 1].Offset[0, 1].Resize[pasteArray.GetLength(0), pasteArray.GetLength(1)];
                pasteRange.Value2 = ValueSanitiser.Sanitise(pasteArray);

                // Lines are matched to old accounts by SortId equal to Id, and the first match
                // wins. Unmatched lines get empty notes and flag and are expanded, and a null
                // Expanded counts as expanded. The lists follow trialBalance order, so entry i
                // lines up with pasted row i.
                if (indexSheetAccounts != null && indexSheetAccounts.Any())
                {
                    var notesList = new List<string>();
                    var flagList = new List<string>();
                    var expandedList = new List<bool>();

                    foreach (var line in trialBalance)
                    {
                        var notes = string.Empty;
                        var flag = string.Empty;
                        var expanded = true;

                        var account = indexSheetAccounts.FirstOrDefault(c => c.SortId == line.Id && c.CanHaveData);

                        if (account != null)
                        {
                            notes = account.Notes;
                            flag = account.Flag;
                            expanded = !account.Expanded.HasValue || (account.Expanded.HasValue && account.Expanded.Value);
                        }

                        notesList.Add(notes);
                        flagList.Add(flag);
                        expandedList.Add(expanded);
                    }

                    // Each list starts at the first pasted row; a sheet without that column skips
                    // the write.
                    PasteList(_indexSheet, TBRange.Row, ColNotes, notesList, "notes");
                    PasteList(_indexSheet, TBRange.Row, ColFlag, flagList, "flag");
                    PasteList(_indexSheet, TBRange.Row, ColExpanded, expandedList, "expanded/collapsed");
                }

                var formatting = new Formatting(2, true);
                // Formats only the rows just pasted, from the first to the last.
                formatting.FormatWorkpaperSheet(_indexSheet, pasteRange.Row, pasteRange.Rows.Count + pasteRange.Row - 1);

                Range column = null;
                Range entireColumn = null;
                try
                {
                    // Autofit the balance column to reduce the requirement to have a wide Current column, when the comparatives are at this end.
                    column = _indexSheet.Columns[ColBalance] as Range;
                    entireColumn = column.EntireColumn;
                    entireColumn.Columns.AutoFit();
                }
                finally
                {
                    ComHelper.ReleaseCom(ref column, "column");
                    column = null;
                    ComHelper.ReleaseCom(ref entireColumn, "entireColumn");
                    entireColumn = null;
                }

                try
                {
                    // Autofit and hide the comparative column.
                    column = _indexSheet.Columns[ColComparatives] as Range;
                    entireColumn = column.EntireColumn;
                    entireColumn.Columns.AutoFit();
                    // The comparatives column is autofitted and then hidden unless
                    // showComparatives is set.
                    entireColumn.Hidden = !showComparatives;
                }
                finally
                {
                    ComHelper.ReleaseCom(ref column, "column");
                    column = null;
                    ComHelper.ReleaseCom(ref entireColumn, "entireColumn");
                    entireColumn = null;
                }

                try
                {
                    // The variance column is optional; when present it is shown only if
                    // showVariance is set.
                    if (!ColVariance.IsNullOrZero())
                    {
                        // Autofit and hide the variance column.
                        column = _indexSheet.Columns[ColVariance] as Range;
                        if (column != null)
                            entireColumn = column.EntireColumn;
                        if (entireColumn != null)
                        {
                            entireColumn.Columns.AutoFit();
                            entireColumn.Hidden = !showVariance;
                        }
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref column, "column");
                    ComHelper.ReleaseCom(ref entireColumn, "entireColumn");
                }

                try
                {
                    // The percentage column shares the showVariance switch with the variance
                    // column.
                    if (!ColVariancePercentages.IsNullOrZero())
                    {
                        // Autofit and hide the variance percentage column.
                        column = _indexSheet.Columns[ColVariancePercentages] as Range;
                        if (column != null)
                            entireColumn = column.EntireColumn;
                        if (entireColumn != null)
                        {
                            entireColumn.Columns.AutoFit();
                            entireColumn.Hidden = !showVariance;
                        }
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref column, "column");
                    ComHelper.ReleaseCom(ref entireColumn, "entireColumn");
                }

                // Recalculates the workbook before the final sort and the collapse pass read
                // values from the sheet.
                AddinModule.CurrentInstance.ExcelApp.Calculate();

                try
                {
                    // The final order is by SortOrder, then Level, which places each total row
                    // relative to its accounts.
                    TBRange.Sort(
                        TBRange.EntireRow.Columns[ColSortOrder],
                        XlSortOrder.xlAscending,
                        TBRange.EntireRow.Columns[ColLevel],
                        missing,
                        XlSortOrder.xlAscending, missing,
                        XlSortOrder.xlAscending,
                        XlYesNoGuess.xlNo,
                        missing, missing,
                        XlSortOrientation.xlSortColumns,
                        XlSortMethod.xlPinYin,
                        XlSortDataOption.xlSortNormal,
                        XlSortDataOption.xlSortNormal,
                        XlSortDataOption.xlSortNormal);
                }
                catch (COMException e)
                {
                    // Same merged-cell translation as the first sort.
                    if (e.Message.Contains("Merge") || e.Message.Contains("merge"))
                        throw new Exception("Please remove any merged cells in the trial balance area of the Index Worksheet, then try again.", e);
                    throw;
                }

                // Collapse pass, run only when the Expanded column exists. It covers every row
                // except the range's last. A non-100 row with a SortId and Expanded false opens a
                // collapsed group. The level "100" row directly after it with the same SortId is
                // hidden. Any other row resets the state. Example: account "A1" collapsed,
                // followed by a total with SortId "A1", hides that total.
                if (!GetColumnInt(Columns, "Expanded").IsNullOrZero())
                {
                    var lastRowCollapsed = false;
                    string lastGroup = string.Empty;
                    for (var row = TBRange.Row; row < TBRange.Row + TBRange.Rows.Count - 1; row++)
                    {
                        Range excelRow = null;
                        try
                        {
                            // A row that fails to read is skipped, but the group state from
                            // earlier rows carries over to the next row.
                            var line = ReadRow<AccountData>(_indexSheet, row, Columns);
                            if (line.Level == "100" && lastRowCollapsed && !string.IsNullOrEmpty(lastGroup) && line.SortId == lastGroup)
                            {
                                // Last account on the page, now hide it...
                                excelRow = _indexSheet.Cells[row, 1] as Range;
                                excelRow.EntireRow.Hidden = true;
                            }
                            else if (line.Level != "100") // not a total...
                            {
                                lastRowCollapsed = false;
                                lastGroup = string.Empty;
                                if (!string.IsNullOrEmpty(line.SortId))
                                {
                                    if (line.Expanded.HasValue)
                                    {
                                        if (!line.Expanded.Value)
                                        {
                                            lastRowCollapsed = true;
                                            lastGroup = line.SortId;
                                        }
                                    }
                                }
                            }
                            else // end of a group (100)
                            {
                                lastRowCollapsed = false;
                            }
                        }
                        catch
                        {
                            // Errors ignored, it is benign.
                        }
                        finally
                        {
                            if (excelRow != null)
                                ComHelper.ReleaseCom(ref excelRow, "row");
                        }
                    }
                }
            }
            finally
            {
                // Runs on success and on failure, so the COM references and the index sheet are
                // always released.
                ComHelper.ReleaseCom(ref TBRange, "TBRange");
                ComHelper.ReleaseCom(ref pasteRange, "pasteRange");
                ComHelper.ReleaseCom(ref insertRange, "insertRange", false);
                Decommission();
            }
        }

        /// <summary>
        /// Writes the incoming rows to a new hidden sheet and never throws; any failure is only
        /// logged. Old backups are pruned only when more than five exist. One sheet is deleted per
        /// call: the one at index 3 in name order, which for this timestamp format is the fourth
        /// oldest, so the three oldest are kept. Example: six backups drop to five and the new one
        /// brings them back to six.
        /// </summary>
        void CreateBackupCopy(Workbook workbook, IEnumerable<ITrialBalanceRow> trialBalance)
        {
            try
            {
                const int hardSheetCap = 5;
                const int softSheetCap = 3;

                var existingBackupSheets = GetSheetNames(workbook, true)
                    .Where(s => s.Name.StartsWith("TBBackup_"))
                    .OrderBy(s => s.Name)
                    .ToList();

                // Remove any excess sheets.
                if (existingBackupSheets.Count() > softSheetCap && existingBackupSheets.Count() > hardSheetCap)
                {

                    Worksheet excessSheet = null;
                    try
                    {
                        var sheetName = existingBackupSheets.ElementAt(softSheetCap);

                        excessSheet = workbook.GetSheetFromName(sheetName.Name, false);
                        excessSheet.Delete();
                        Log.Information($"Reached hard cap of trial balance backups, removing sheet {sheetName.Name} to make room for more.");
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref excessSheet, "excessSheet");
                    }
                }

                // The name holds the local date and time to the second.
                var tbName = $"TBBackup_{DateTime.Now:yyyy-MM-dd}_{DateTime.Now:HH-mm-ss}";
                Worksheet backupSheet = null;
                try
                {
                    // The sheet is hidden, so backups do not clutter the visible tabs.
                    AddBlankSheet(workbook, tbName, XlSheetVisibility.xlSheetHidden, out backupSheet);
                    // Seven columns matching the seven headers below; Section is stored without
                    // the "Add" prefix and no variance is kept.
                    var operations = new List<Func<ITrialBalanceRow, object>>()
                        {
                            l => "'" + l.Id ,
                            l => l.Section,
                            l => l.Level,
                            l => l.Format,
                            l => l.AccountName,
                            l => l.CurrentBalance,
                            l => l.ComparativeBalance
                        };
                    var pasteArray = trialBalance.To2DArray(operations.ToArray());
                    var headers = new object[1, 7];
                    headers[0, 0] = "Id";
                    headers[0, 1] = "Section";
                    headers[0, 2] = "Level";
                    headers[0, 3] = "Format";
                    headers[0, 4] = "Account Name";
                    headers[0, 5] = "Balance";
                    headers[0, 6] = "Comparative Balance";

                    // Headers go in row 1 and data from row 2, both from column 1.
                    backupSheet.PasteArrayIntoRange(1, 1, headers);
                    backupSheet.PasteArrayIntoRange(2, 1, pasteArray);
                }
                finally
                {
                    ComHelper.ReleaseCom(ref backupSheet, "backupSheet");
                }
            }
            catch (Exception e)
            {
                // This isn't essential, carry on if it fails.
                Log.Error(e, "Error making backup copy of trial balance, proceeding regardless.");
            }
        }

        /// <summary>
        /// Writes the list downward in one column, starting at row. A null or zero column or an
        /// empty list writes nothing. Failures are logged and rethrown with listName, since the
        /// sheet may already hold a partial refresh.
        /// </summary>
        static void PasteList<T>(Worksheet Sheet, int row, int? col, IEnumerable<T> list, string listName)
        {
            Range initialRange = null;
            Range expandedRange = null;
            try
            {
                if (col.IsNullOrZero() || list.IsEmpty())
                    return;

                initialRange = Sheet.Cells[row, col.Value] as Range;
                // The target is sized to one cell per list item, e.g. 20 items at row 11 fill rows
                // 11–30.
                expandedRange = initialRange.Resize[list.Count(), 1];

                // To2DArray with an identity selector makes an n×1 array, matching the resized
                // range.
                expandedRange.Value2 = ValueSanitiser.Sanitise(list.To2DArray(c => c));
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to copy {ListName} data after the refresh. We recommend reverting to your saved copy.", listName);
                throw new Exception($"Unable to copy {listName} data after the refresh. We recommend reverting to your saved copy.", e);
            }
            finally
            {
                ComHelper.ReleaseCom(ref initialRange, "initialRange");
                ComHelper.ReleaseCom(ref expandedRange, "expandedRange");
            }
        }
    }
}
