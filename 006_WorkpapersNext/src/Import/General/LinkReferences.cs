/*
 * Links a trial-balance workpaper sheet to its row on the Index sheet in Trial Balance mode, and
 * unlinks it when the workpaper is removed. On import or link, the code finds the record's Index
 * row and writes a Reconciled status formula to it. It then picks a free set of the sheet's Tm_
 * named cells and fills them with VLOOKUP formulas keyed by that row's SortId. Finally it either
 * defaults a reconciliation field into ReconcileTo or writes a Reconcile formula from the matching
 * Reconcile_ name. On removal, the named cells whose VLOOKUP starts with the removed SortId are
 * cleared. Linking lifts sheet protection for the duration and restores it, and the cell and name
 * COM objects are released through ComHelper in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Import.General
{
    public class LinkReferences : IImportCommand
    {
        /// <summary>
        /// Text values that the Reconciled formula maps to -1. They are matched with COUNTIF, so
        /// the match ignores case.
        /// </summary>
        private static readonly string[] UnreconciledValues = new[] { "-1", "false", "unreconciled", "out of balance" };
        /// <summary>
        /// Text values that the Reconciled formula maps to 1. Any text in neither list maps to 0.
        /// </summary>
        private static readonly string[] ReconciledValues = new[] { "1", "true", "reconciled" };
        private readonly WorkbookConfig _config;
        /// <summary>
        /// Column layout of the Index sheet. Every column lookup below goes through
        /// RangeUtils.GetColumnInt against this list.
        /// </summary>
        private readonly List<ColumnInfo> _indexColumns;

        /// <summary>
        /// A Reconcile_ or ReconcileStatus_ name found on the sheet, paired with the ReconcileTo
        /// text that selected it.
        /// </summary>
        private class ReconciliationFieldNamedRange
        {
            public string Name { get; }
            public string ParsedName { get; }
            public string Classification { get; }
            public bool IsStatus { get; }

            public ReconciliationFieldNamedRange(Name name, string parsedName)
            {
                Name = name.Name;
                // Sheet-scoped names carry a "Sheet!" prefix, which is dropped before splitting on
                // underscores.
                var nameParts = Name.Contains('!') ? Name.Split('!')[1].Split('_') : Name.Split('_');
                // The second underscore segment is read as a Classification only when the name has
                // more than two segments; otherwise, or when parsing fails, this is null.
                Classification =
                    nameParts.Length > 2 && Enum.TryParse(nameParts[1], out Classification classification) ? classification.GetDescription() : null;
                // ParsedName is the ReconcileTo text with spaces removed, not text taken from the
                // name, and it is later matched against NamedRangeDetail.ReconciliationFieldName.
                ParsedName = parsedName;
                IsStatus = name.Name.Contains("ReconcileStatus_");
            }
        }

        /// <summary>
        /// One Tm_ reference name on the workpaper, with its series or field suffix and the current
        /// formula and value of its cell.
        /// </summary>
        private class NamedRangeDetail
        {
            private static readonly string[] Placeholders = new[] { "Enter account name", "Enter loan name" };

            public string Range { get; }
            public bool IsReconcileRange => Range.Contains("!Reconcile_") || Range.Contains("!ReconcileStatus_");
            public bool IsAccountRange => Range.Contains("!Tm_TBAccount");
            public bool IsComparativeRange => Range.Contains("!Tm_ComparativeBalance");
            public bool IsReferenceRange => Range.Contains("!Tm_TBBalance");
            public int Series { get; }
            public string ReconciliationFieldName { get; }
            /// <summary>
            /// A cell counts as free when it is empty, ends with "...", or still shows a
            /// placeholder prompt. GetNameSet only picks sets in which every cell is free.
            /// </summary>
            public bool InUse => !string.IsNullOrEmpty(Value) && !Value.EndsWith("...") && !Placeholders.Any(placeholder => Value.Trim().StartsWith(placeholder));
            public string Formula { get; }
            private string Value { get; }

            public NamedRangeDetail(Worksheet ws, string range)
            {
                // The suffix exists only when the local name has three or more underscore parts.
                // For example, "S!Tm_TBBalance" gives no suffix and Series 0, "S!Tm_TBBalance_2"
                // gives Series 2, and "S!Tm_TBBalance_Cash" gives Series -1 with
                // ReconciliationFieldName "Cash".
                var nameParts = range.Split('!').Last().Split('_');
                var suffix = nameParts.Length > 2 ? nameParts.Last() : null;

                Range = range;
                Series = string.IsNullOrEmpty(suffix) ? 0 : int.TryParse(suffix, out var series) ? series : -1;
                ReconciliationFieldName = Series == -1 ? suffix : null;

                Formula = RangeUtils.GetRangeFormula(ws, range);
                Value = RangeUtils.GetRangeValue(ws, range);
            }
        }

        /// <summary>
        /// The command holds no per-sheet state, so each Run call works only from its arguments and
        /// the config.
        /// </summary>
        public LinkReferences(WorkbookConfig config, List<ColumnInfo> indexColumns)
        {
            _config = config;
            _indexColumns = indexColumns;
        }

        /// <summary>
        /// Import and link share the same path; outside Trial Balance mode nothing is done.
        /// </summary>
        public Task RunOnImport(Worksheet index, Worksheet ws, Model.WorkpaperSelectionResult selection)
        {
            if (_config.ApplicationType.Mode == Mode.TrialBalance)
            {
                PerformLinkReferences(index, ws, selection);
            }

            return Task.CompletedTask;
        }

        public Task RunOnLink(Worksheet index, Worksheet ws, Model.WorkpaperSelectionResult selection)
        {
            if (_config.ApplicationType.Mode == Mode.TrialBalance)
            {
                PerformLinkReferences(index, ws, selection);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Undoes what LinkToRecord wrote for the given SortId. Without a SortId there is no
        /// formula prefix to match, so the method returns.
        /// </summary>
        public Task RunOnRemoval(Worksheet index, Worksheet worksheet, Model.WorkpaperSelectionResult selection, string sortId)
        {
            if (_config.ApplicationType.Mode != Mode.TrialBalance)
            {
                return Task.CompletedTask;
            }

            if (string.IsNullOrEmpty(sortId))
            {
                return Task.CompletedTask;
            }

            // reset linked ranges for tb account & reference cells
            var referenceRange = GetLinkReferenceNames(worksheet)
                .Where(n => n.InUse && (n.Formula.StartsWith($"=VLOOKUP({sortId},Index!") || n.Formula.StartsWith($"=VLOOKUP(\"{sortId}\",Index!")))
                .ToList();
            // Only the first matching cell of each kind is cleared, even if several sets point to
            // the same SortId.
            var accountRange = referenceRange.FirstOrDefault(n => n.IsAccountRange);
            var balanceRange = referenceRange.FirstOrDefault(n => n.IsReferenceRange);
            var comparativeRange = referenceRange.FirstOrDefault(n => n.IsComparativeRange);
            try
            {
                if (accountRange != null)
                {
                    RangeUtils.ClearRange(worksheet, accountRange.Range);
                }

                if (balanceRange != null)
                {
                    RangeUtils.ClearRange(worksheet, balanceRange.Range);
                }

                if (comparativeRange != null)
                {
                    RangeUtils.ClearRange(worksheet, comparativeRange.Range);
                }
            }
            catch (Exception ex)
            {
                // A clearing failure is logged and removal still completes.
                Log.Error(ex, "Error whilst clearing Auto-Populate values");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Links one record: it resolves the Index row, writes the Reconciled formula, fills a free
        /// Tm_ set with lookups, then handles the reconciliation field. Any failure is logged
        /// rather than thrown.
        /// </summary>
        private void PerformLinkReferences(Worksheet index, Worksheet worksheet, Model.WorkpaperSelectionResult selection)
        {
            // Validate the record
            if (!selection.WorkpaperRecord.IsTrialBalanceItem)
            {
                return;
            }

            // Protection is remembered so that the finally block re-protects only a sheet that was
            // protected on entry.
            var isProtected = worksheet.ProtectContents;
            if (isProtected)
            {
                worksheet.Unprotect();
            }

            try
            {
                using (var repository = new WorkpaperRecordRepository(index))
                {
                    var records = repository.ReadAll();
                    int? recordRowNumber;
                    if (string.IsNullOrEmpty(selection.WorkpaperRecord.Ref))
                    {
                        // When the record is a TB record it needs to be linked to the row after its TB group row
                        recordRowNumber = selection.WorkpaperRecord.ExcelRow;
                        if (selection.WorkpaperRecord.IsTrialBalanceItem && selection.WorkpaperRecord.IsTrialBalanceAccount)
                        {
                            recordRowNumber++;
                        }
                    }
                    else
                    {
                        // When the record has a ref it needs to be linked to the row of that record
                        recordRowNumber = records
                            .FirstOrDefault(r => r.Ref == selection.WorkpaperRecord.Ref && r.SortId == selection.WorkpaperRecord.SortId)
                            ?.ExcelRow;
                    }

                    if (!recordRowNumber.HasValue)
                    {
                        throw new Exception("Failed to link record to sheet");
                    }

                    // Setup the reconciled column fields
                    UpdateReconciledFormula(index, recordRowNumber.Value);

                    // Get the named ranges from the worksheet
                    var reconcileRange = GetReconciliationFieldRange(index, worksheet, recordRowNumber.Value);
                    var namedRangeDetails = GetNameSet(GetLinkReferenceNames(worksheet), reconcileRange?.ParsedName);
                    if (namedRangeDetails != null)
                    {
                        foreach (var r in namedRangeDetails)
                        {
                            string referencingField;
                            if (r.IsAccountRange)
                            {
                                referencingField = "AccountName";
                            }
                            else if (r.IsReferenceRange)
                            {
                                referencingField = "Balance";
                            }
                            else if (r.IsComparativeRange)
                            {
                                referencingField = "Comparatives";
                            }
                            else
                            {
                                // This return leaves the whole method, not just the loop, which
                                // also skips the default and Reconcile steps. The finally block
                                // still restores protection.
                                return;
                            }

                            // Maps each kind of named cell to the Index column of the same name,
                            // so the cell shows that column's value for this record.
                            LinkToRecord(index, worksheet, referencingField, r.Range, recordRowNumber.Value);
                        }

                        // Select the default reconciliation field for this series if not already selected
                        if (reconcileRange == null && namedRangeDetails.First().Series > 0)
                        {
                            // Runs only when ReconcileTo gave no matching name, so an existing
                            // user choice is not overwritten.
                            ProcessDefaultReconciliationFieldForSeries(index, worksheet, recordRowNumber.Value, namedRangeDetails.First().Series, selection);
                        }
                    }

                    // Setup the reconcile column fields
                    if (reconcileRange != null)
                    {
                        // Runs after linking and whether or not a free set was found, so
                        // ReconcileTo still drives the Reconcile formula.
                        UpdateReconcileFormula(index, reconcileRange, recordRowNumber.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error whilst performing Auto-Populate");
            }
            finally
            {
                if (isProtected)
                {
                    worksheet.ProtectSheet(true);
                }
            }
        }

        /// <summary>
        /// Writes a default ReconcileTo for a numbered series when the sheet offers exactly one
        /// reconciliation name ending in that series number, then caches it on the record.
        /// </summary>
        private void ProcessDefaultReconciliationFieldForSeries(Worksheet index, Worksheet ws, int row, int series, Model.WorkpaperSelectionResult selection)
        {
            var reconcileNames = ws.GetReconcileNamesFromSheet()
                .OrderBy(n => n)
                .Where(n => Regex.Match(n, @"\d+$")?.Value == series.ToString())
                .ToList();
            // Zero or several candidates leave ReconcileTo untouched.
            if (reconcileNames.Count != 1)
            {
                // Not a simple reconciliation, don't default
                return;
            }

            var colReconcileTo = RangeUtils.GetColumnInt(_indexColumns, "ReconcileTo");
            if (!colReconcileTo.HasValue)
            {
                return;
            }

            Range indexCells = null;
            Range range = null;
            try
            {
                indexCells = index.Cells;
                range = indexCells[row, colReconcileTo] as Range;
                if (range == null)
                {
                    return;
                }

                // Set the default reconciliation field
                range.Value2 = ValueSanitiser.Sanitise(reconcileNames[0]);
            }
            catch
            {
                // Ignore
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", true);
                ComHelper.ReleaseCom(ref indexCells, "indexCells", true);
            }

            // Cache the default reconciliation field
            selection.WorkpaperRecord.ReconcileTo = reconcileNames[0];
            AppState.UpdateRecFieldCache(selection.WorkpaperRecord);
        }

        /// <summary>
        /// Collects the three kinds of Tm_ reference names that LinkToRecord can fill. Excel's
        /// Names collection is 1-based, hence i + 1.
        /// </summary>
        private static List<NamedRangeDetail> GetLinkReferenceNames(Worksheet ws)
        {
            var referenceNamedRanges = new List<NamedRangeDetail>();
            var names = ws.Names;
            try
            {
                for (var i = 0; i < names.Count; i++)
                {
                    var name = names.Item(i + 1);
                    try
                    {
                        if (name.Name.Contains("!Tm_TBAccount") ||
                            name.Name.Contains("!Tm_TBBalance") ||
                            name.Name.Contains("!Tm_ComparativeBalance"))
                        {
                            referenceNamedRanges.Add(new NamedRangeDetail(ws, name.Name));
                        }
                    }
                    finally
                    {
                        // Each Name is released as soon as its text has been read, because
                        // NamedRangeDetail keeps only strings.
                        ComHelper.ReleaseCom(ref name, "name", true);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", true);
            }

            return referenceNamedRanges;
        }

        /// <summary>
        /// Writes the Reconcile column. When the sheet's reconciliation name holds a number, the
        /// result is the absolute value of ReconcileTo if that is numeric, #N/A if ReconcileTo is
        /// blank, or else the named value. A non-numeric named value is passed through unchanged.
        /// </summary>
        private void UpdateReconcileFormula(Worksheet index, ReconciliationFieldNamedRange reconciliationFieldNamedRange, int row)
        {
            var colReconcile = RangeUtils.GetColumnInt(_indexColumns, "Reconcile");
            var colReconcileTo = RangeUtils.GetColumnInt(_indexColumns, "ReconcileTo");
            var colBalance = RangeUtils.GetColumnInt(_indexColumns, "RelatedBalance");
            // RelatedBalance is required here although this formula does not use it; all three
            // must exist or nothing is written.
            if (!colReconcile.HasValue || !colReconcileTo.HasValue || !colBalance.HasValue)
            {
                return;
            }

            Range indexCells = null;
            Range reconcileRange = null;
            Range reconcileToRange = null;
            try
            {
                indexCells = index.Cells;
                reconcileRange = indexCells[row, colReconcile] as Range;
                if (reconcileRange == null)
                {
                    return;
                }

                reconcileToRange = indexCells[row, colReconcileTo] as Range;
                if (reconcileToRange == null)
                {
                    return;
                }

                // ParseAddress pins the column and leaves the row relative, for example "$D$7"
                // becomes "$D7".
                var addressReconcile = ParseAddress(reconcileToRange.get_Address());
                // The @ applies implicit intersection, so the formula evaluates as a single value
                // when array evaluation is available.
                var formula = $@"=IF(ISNUMBER({reconciliationFieldNamedRange?.Name}),ABS(@IF(ISNUMBER({addressReconcile}),{addressReconcile},IF(ISBLANK({addressReconcile}),NA(),{reconciliationFieldNamedRange?.Name}))), {reconciliationFieldNamedRange?.Name})";

                reconcileRange.Formula = formula;
            }
            finally
            {
                ComHelper.ReleaseCom(ref reconcileToRange, "reconcileToRange", true);
                ComHelper.ReleaseCom(ref reconcileRange, "reconcileRange", true);
                ComHelper.ReleaseCom(ref indexCells, "indexCells", true);
            }
        }

        /// <summary>
        /// Writes the Reconciled column as 1, -1 or 0. An error in Reconcile gives 0. A numeric
        /// Reconcile gives 1 when RelatedBalance minus Reconcile, rounded to 2 places, is within
        /// Options_Tolerance, else -1. Text is matched against the two value lists.
        /// </summary>
        private void UpdateReconciledFormula(Worksheet index, int row)
        {
            var colReconcile = RangeUtils.GetColumnInt(_indexColumns, "Reconcile");
            var colReconciled = RangeUtils.GetColumnInt(_indexColumns, "Reconciled");
            var colBalance = RangeUtils.GetColumnInt(_indexColumns, "RelatedBalance");
            if (!colReconcile.HasValue || !colReconciled.HasValue || !colBalance.HasValue)
            {
                return;
            }

            Range indexCells = null;
            Range reconcileRange = null;
            Range reconciledRange = null;
            Range balanceRange = null;
            try
            {
                indexCells = index.Cells;
                reconcileRange = indexCells[row, colReconcile] as Range;
                if (reconcileRange == null)
                {
                    return;
                }

                reconciledRange = indexCells[row, colReconciled] as Range;
                if (reconciledRange == null)
                {
                    return;
                }

                balanceRange = indexCells[row, colBalance] as Range;
                if (balanceRange == null)
                {
                    return;
                }

                // addressBalance is the Reconcile cell and addressReconciled is the RelatedBalance
                // cell, despite the names. For example, RelatedBalance 100.004 and Reconcile 100
                // round to a difference of 0.00, giving 1 with any non-negative tolerance.
                var addressBalance = ParseAddress(reconcileRange.get_Address());
                var addressReconciled = ParseAddress(balanceRange.get_Address());
                // Reconciled text is tested first, so a value found in both lists would give 1;
                // the two lists share no entries.
                var reconciledStatement = IfValueInListFormula(addressBalance, ReconciledValues, "1", IfValueInListFormula(addressBalance, UnreconciledValues, "-1", "0"));
                var amountStatement = $@"IF(ABS(ROUND({addressReconciled}-{addressBalance},2))<=Options_Tolerance,1,-1)";
                var formula = $@"=IF(ISERROR({addressBalance}),0,IF(ISNUMBER({addressBalance}),{amountStatement},{reconciledStatement}))";

                reconciledRange.Formula = formula;
            }
            finally
            {
                ComHelper.ReleaseCom(ref balanceRange, "balanceRange", true);
                ComHelper.ReleaseCom(ref reconciledRange, "reconciledRange", true);
                ComHelper.ReleaseCom(ref reconcileRange, "reconcileRange", true);
                ComHelper.ReleaseCom(ref indexCells, "indexCells", true);
            }
        }

        /// <summary>
        /// Splitting on '$' strips every dollar sign, and one is put back in front. "$C$5" splits
        /// into "", "C" and "5", which join to "C5" and become "$C5".
        /// </summary>
        private static string ParseAddress(string address)
        {
            return "$" + string.Join("", address.Split('$'));
        }

        /// <summary>
        /// Builds a case-insensitive list test. COUNTIF against an array constant returns one count
        /// per item, and OR is true if any count is non-zero. For example, (A1, {"1","true"}, "1",
        /// "0") gives IF(OR(COUNTIF(A1,{"1";"true"})),1,0).
        /// </summary>
        private static string IfValueInListFormula(string value, string[] list, string trueValue, string falseValue)
        {
            var strList = string.Join(";", list.Select(v => $"\"{v}\""));
            return $"IF(OR(COUNTIF({value},{{{strList}}}))," + trueValue + "," + falseValue + ")";
        }

        /// <summary>
        /// Picks one set of reference names to link. Candidates are unsuffixed and numbered sets
        /// plus field-named sets whose field equals the given one. A set is eligible only if none
        /// of its cells is in use. Field-named sets win, then the lowest series. A null result
        /// means every candidate set is in use.
        /// </summary>
        private static List<NamedRangeDetail> GetNameSet(List<NamedRangeDetail> names, string reconciliationField)
        {
            var nameSet = names
                .Where(n => n.ReconciliationFieldName == reconciliationField || n.Series >= 0)
                .GroupBy(n => n.Series < 0 ? n.ReconciliationFieldName : n.Series.ToString())
                .Where(g => g.All(r => !r.InUse))
                .OrderBy(g => string.IsNullOrEmpty(g.First().ReconciliationFieldName))
                .ThenBy(g => g.First().Series)
                .FirstOrDefault();
            return nameSet?.ToList();
        }

        /// <summary>
        /// Writes an exact-match VLOOKUP into the named cell that reads the given Index column for
        /// this row's SortId. RunOnRemoval later finds these cells by the formula prefix written
        /// here.
        /// </summary>
        private void LinkToRecord(Worksheet index, Worksheet ws, string column, string range, int row)
        {
            var colSortId = RangeUtils.GetColumnInt(_indexColumns, "SortId") ?? 0;
            var colTarget = RangeUtils.GetColumnInt(_indexColumns, column) ?? 0;
            // GetColumnInt returning null is folded into 0, which Excel never uses as a column
            // number, so a missing column stops the link.
            if (colSortId == 0 || colTarget == 0)
            {
                return;
            }

            Range sortIdCell = null;
            Range indexCells = null;
            try
            {
                indexCells = index.Cells;
                sortIdCell = indexCells[row, colSortId] as Range;
                if (sortIdCell == null)
                {
                    return;
                }

                var sortId = sortIdCell.Value2?.ToString();
                if (string.IsNullOrEmpty(sortId))
                {
                    return;
                }

                // If the sort id cell is not a number or is stored as text, wrap in quotes
                if (!int.TryParse(sortId, out var _) || sortIdCell.PrefixCharacter?.ToString() == "'" || sortIdCell.NumberFormat?.ToString() == "@")
                {
                    sortId = $"\"{sortId}\"";
                }

                // The lookup table starts at the SortId column, so the target's offset is counted
                // from there. For example, SortId in column 2 (B) and target in column 6 (F) give
                // VLOOKUP(17,Index!$B:$F,5,0).
                var columns = (colTarget - colSortId) + 1;
                var formula = $@"=VLOOKUP({sortId},Index!${colSortId.GetColumnLetter()}:${colTarget.GetColumnLetter()},{columns},0)";

                RangeUtils.UpdateRange(ws, range, formula, UpdateValueType.Formula);
            }
            finally
            {
                ComHelper.ReleaseCom(ref sortIdCell, "sortIdCell", true);
                ComHelper.ReleaseCom(ref indexCells, "indexCells", true);
            }
        }

        /// <summary>
        /// Resolves the ReconcileTo text on this row to the first sheet name, in collection order,
        /// that is a Reconcile_ or ReconcileStatus_ name and contains that text. The match is by
        /// substring, so "Cash" also matches "Reconcile_CashAtBank".
        /// </summary>
        private ReconciliationFieldNamedRange GetReconciliationFieldRange(Worksheet index, Worksheet worksheet, int row)
        {
            var reconciliationFieldName = GetReconciliationFieldName(index, row);
            if (string.IsNullOrEmpty(reconciliationFieldName))
            {
                return null;
            }

            Names names = null;
            try
            {
                names = worksheet.Names;
                for (var i = 0; i < names.Count; i++)
                {
                    Name name = null;
                    try
                    {
                        name = names.Item(i + 1);
                        if (name.Name.Contains("Reconcile_") || name.Name.Contains("ReconcileStatus_"))
                        {
                            if (name.Name.Contains(reconciliationFieldName))
                            {
                                // Returning from inside the loop still runs both finally blocks,
                                // so the Name and Names objects are released.
                                return new ReconciliationFieldNamedRange(name, reconciliationFieldName);
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref name, "name", true);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", true);
            }

            return null;
        }

        /// <summary>
        /// Returns the ReconcileTo text with all spaces removed, so "Cash At Bank" becomes
        /// "CashAtBank" to match the space-free named ranges. An empty cell gives null.
        /// </summary>
        private string GetReconciliationFieldName(Worksheet index, int row)
        {
            var colReconcileTo = RangeUtils.GetColumnInt(_indexColumns, "ReconcileTo");
            Range indexCells = index.Cells;
            Range range = null;
            try
            {
                range = indexCells[row, colReconcileTo] as Range;
                if (range == null)
                {
                    return null;
                }

                return range.Value2?.ToString().Replace(" ", "");
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", true);
                ComHelper.ReleaseCom(ref indexCells, "indexCells", true);
            }
        }
    }
}
