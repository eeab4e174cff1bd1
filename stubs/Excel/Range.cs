// Stands in for Excel's Range object (Microsoft.Office.Interop.Excel): a rectangle of cells of a
// ClosedXML worksheet. Values and formulas are ClosedXML's, formulas evaluated by ClosedXML;
// writes raise SheetChange while EnableEvents, Select raises SheetSelectionChange. Multi-cell
// values are 1-based object[,] arrays as COM hands them over.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    internal enum RangeKind
    {
        Cells,
        Rows,
        Columns
    }

    /// <summary>The parameterised properties Range[...], Offset[...] and Resize[...], which C# reaches through an indexer.</summary>
    public sealed class RangeIndexer
    {
        private readonly Func<object, object, Range> _get;

        internal RangeIndexer(Func<object, object, Range> get)
        {
            _get = get;
        }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Range this[object Index1, object Index2 = null] => _get(Index1, Index2);
    }

    /// <summary>The parameterised Address property: Address[RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo], or plain Address.</summary>
    public sealed class AddressProperty
    {
        private readonly Range _range;

        internal AddressProperty(Range range)
        {
            _range = range;
        }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public string this[object RowAbsolute, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null]
            => _range.get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);

        public static implicit operator string(AddressProperty address) => address._range.get_Address();

        public override string ToString() => _range.get_Address();
    }

    public class Range : IEnumerable
    {
        internal static readonly object Missing = System.Reflection.Missing.Value;

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, RangeKind kind = RangeKind.Cells)
        {
            if (r1 < 1 || c1 < 1 || r2 > _Worksheet.MaxRows || c2 > _Worksheet.MaxColumns || r2 < r1 || c2 < c1)
            {
                throw new COMException("Application-defined or object-defined error");
            }

            Sheet = sheet;
            R1 = r1;
            C1 = c1;
            R2 = r2;
            C2 = c2;
            Kind = kind;
        }

        internal Worksheet Sheet { get; }

        internal int R1 { get; }

        internal int C1 { get; }

        internal int R2 { get; }

        internal int C2 { get; }

        internal RangeKind Kind { get; }

        internal int RowCount => R2 - R1 + 1;

        internal int ColumnCount => C2 - C1 + 1;

        internal bool IsEntireRows => C1 == 1 && C2 == _Worksheet.MaxColumns;

        internal bool IsEntireColumns => R1 == 1 && R2 == _Worksheet.MaxRows;

        internal IXLWorksheet Xl => Sheet.Xl;

        internal IXLRange XlRange => Xl.Range(R1, C1, R2, C2);

        public Application Application => Sheet.Application;

        public Worksheet Worksheet => Sheet;

        public object Parent => Sheet;

        public int Row => R1;

        public int Column => C1;

        public int Count => Kind == RangeKind.Rows ? RowCount : Kind == RangeKind.Columns ? ColumnCount : RowCount * ColumnCount;

        public Range Cells => new Range(Sheet, R1, C1, R2, C2, RangeKind.Cells);

        public Range Rows => new Range(Sheet, R1, C1, R2, C2, RangeKind.Rows);

        public Range Columns => new Range(Sheet, R1, C1, R2, C2, RangeKind.Columns);

        public Range EntireRow => new Range(Sheet, R1, 1, R2, _Worksheet.MaxColumns, RangeKind.Rows);

        public Range EntireColumn => new Range(Sheet, 1, C1, _Worksheet.MaxRows, C2, RangeKind.Columns);

        /// <summary>Range.Item: one index counts rows, columns or cells (by how the range was reached); two are a row and column (or column letter) within the range.</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object RowIndex, object ColumnIndex = null] => Item(RowIndex, ColumnIndex);

        public Range Item(object RowIndex, object ColumnIndex = null)
        {
            if (IsMissing(ColumnIndex))
            {
                if (RowIndex is string address)
                {
                    return get_Range(address);
                }

                var i = Convert.ToInt32(RowIndex);
                switch (Kind)
                {
                    case RangeKind.Rows:
                        return new Range(Sheet, R1 + i - 1, C1, R1 + i - 1, C2, RangeKind.Rows);
                    case RangeKind.Columns:
                        return new Range(Sheet, R1, C1 + i - 1, R2, C1 + i - 1, RangeKind.Columns);
                    default:
                        var r = (i - 1) / ColumnCount;
                        var c = (i - 1) % ColumnCount;
                        return new Range(Sheet, R1 + r, C1 + c, R1 + r, C1 + c);
                }
            }

            var row = Convert.ToInt32(RowIndex);
            var column = ColumnIndex is string letters ? XLHelper.GetColumnNumberFromLetter(letters) : Convert.ToInt32(ColumnIndex);
            return new Range(Sheet, R1 + row - 1, C1 + column - 1, R1 + row - 1, C1 + column - 1);
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            var first = ToRange(Cell1);
            if (IsMissing(Cell2))
            {
                return first;
            }

            var second = ToRange(Cell2);
            return new Range(Sheet, Math.Min(first.R1, second.R1), Math.Min(first.C1, second.C1), Math.Max(first.R2, second.R2), Math.Max(first.C2, second.C2));
        }

        public RangeIndexer Offset => new RangeIndexer((r, c) => get_Offset(r, c));

        public Range get_Offset(object RowOffset = null, object ColumnOffset = null)
        {
            var dr = IsMissing(RowOffset) ? 0 : Convert.ToInt32(RowOffset);
            var dc = IsMissing(ColumnOffset) ? 0 : Convert.ToInt32(ColumnOffset);
            return new Range(Sheet, R1 + dr, C1 + dc, R2 + dr, C2 + dc, Kind);
        }

        public RangeIndexer Resize => new RangeIndexer((r, c) => get_Resize(r, c));

        public Range get_Resize(object RowSize = null, object ColumnSize = null)
        {
            var rows = IsMissing(RowSize) ? RowCount : Convert.ToInt32(RowSize);
            var columns = IsMissing(ColumnSize) ? ColumnCount : Convert.ToInt32(ColumnSize);
            return new Range(Sheet, R1, C1, R1 + rows - 1, C1 + columns - 1, Kind);
        }

        public AddressProperty Address => new AddressProperty(this);

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null)
        {
            var rowAbs = !(RowAbsolute is bool ra) || ra;
            var colAbs = !(ColumnAbsolute is bool ca) || ca;
            string address;
            if (ReferenceStyle is XlReferenceStyle style && style == XlReferenceStyle.xlR1C1)
            {
                // RowAbsolute, ColumnAbsolute and RelativeTo are ignored in R1C1 style, so the
                // result is always absolute (R2C3), whereas Excel gives relative forms such as
                // R[1]C[2] when asked.
                address = "R" + R1 + "C" + C1 + (R1 == R2 && C1 == C2 ? "" : ":R" + R2 + "C" + C2);
            }
            else if (IsEntireRows)
            {
                address = (rowAbs ? "$" : "") + R1 + ":" + (rowAbs ? "$" : "") + R2;
            }
            else if (IsEntireColumns)
            {
                address = Col(C1, colAbs) + ":" + Col(C2, colAbs);
            }
            else
            {
                address = Col(C1, colAbs) + (rowAbs ? "$" : "") + R1;
                if (R1 != R2 || C1 != C2)
                {
                    address += ":" + Col(C2, colAbs) + (rowAbs ? "$" : "") + R2;
                }
            }

            if (External is bool external && external)
            {
                var prefix = "[" + Sheet.Workbook.Name + "]" + Sheet.Name;
                var plain = prefix.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '[' || ch == ']');
                address = (plain ? prefix : "'" + prefix.Replace("'", "''") + "'") + "!" + address;
            }

            return address;
        }

        public object Value2
        {
            get => Read(false);
            set => Write(value, false);
        }

        public object Value
        {
            // Unlike Excel, a currency-formatted cell comes back as a double, not a decimal; dates
            // are the only values where this differs from Value2.
            get => Read(true);
            set => Write(value, false);
        }

        /// <summary>
        /// RangeValueDataType is ignored in both directions, so no XML or other alternate form is
        /// produced, unlike Excel.
        /// </summary>
        public object get_Value(object RangeValueDataType = null) => Read(true);

        public void set_Value(object RangeValueDataType = null, object value = null) => Write(value, false);

        /// <summary>
        /// Only the top-left cell is read, and the column width is not taken into account, whereas
        /// Excel shows "####" for text too wide for its column and returns null for a multi-cell
        /// range whose cells show different text.
        /// </summary>
        public object Text => Cell(R1, C1).GetFormattedString();

        /// <summary>The formula ("=...") of a formula cell, the value as text otherwise; an array for several cells.</summary>
        public object Formula
        {
            get => Map(cell => cell.HasFormula ? "=" + cell.FormulaA1 : ConstantText(cell));
            set => Write(value, true);
        }

        public object FormulaR1C1
        {
            get => Map(cell => cell.HasFormula ? "=" + cell.FormulaR1C1 : ConstantText(cell));
            set
            {
                ForEachCell(cell =>
                {
                    Sheet.CheckWritable(cell);
                    var text = value?.ToString() ?? "";
                    if (text.StartsWith("=") && text.Length > 1)
                    {
                        cell.FormulaR1C1 = text.Substring(1);
                    }
                    else
                    {
                        SetCell(cell, value);
                    }
                });
                Application.OnSheetChange(this);
            }
        }

        /// <summary>True or false when every cell agrees, null when mixed.</summary>
        public object HasFormula => Agree(cell => cell.HasFormula);

        public object NumberFormat
        {
            // The top-left cell's format is returned even when the cells differ, where Excel
            // returns null.
            get => Cell(R1, C1).Style.NumberFormat.Format;
            set => ForEachStyleCell(cell => cell.Style.NumberFormat.Format = value?.ToString() ?? "General");
        }

        public object WrapText
        {
            get => Agree(cell => cell.Style.Alignment.WrapText);
            set => ForEachStyleCell(cell => cell.Style.Alignment.WrapText = Convert.ToBoolean(value));
        }

        public object IndentLevel
        {
            get => Cell(R1, C1).Style.Alignment.Indent;
            set => ForEachStyleCell(cell => cell.Style.Alignment.Indent = Convert.ToInt32(value));
        }

        public object Locked
        {
            get => Agree(cell => cell.Style.Protection.Locked);
            set
            {
                if (Xl.IsProtected)
                {
                    throw new COMException("Unable to set the Locked property of the Range class");
                }

                ForEachStyleCell(cell => cell.Style.Protection.Locked = Convert.ToBoolean(value));
            }
        }

        /// <summary>"'" when the first cell's text is kept as text by a leading apostrophe.</summary>
        public object PrefixCharacter => Cell(R1, C1).Style.IncludeQuotePrefix ? "'" : "";

        /// <summary>Whether the rows (or, for entire columns, the columns) are hidden: null when mixed.</summary>
        public object Hidden
        {
            get
            {
                if (IsEntireColumns && !IsEntireRows)
                {
                    var columns = Enumerable.Range(C1, ColumnCount).Select(c => Xl.Column(c).IsHidden).Distinct().ToList();
                    return columns.Count == 1 ? (object)columns[0] : null;
                }

                var rows = Enumerable.Range(R1, System.Math.Max(1, System.Math.Min(RowCount, LastUsedRow() - R1 + 1))).Select(r => Xl.Row(r).IsHidden).Distinct().ToList();
                return rows.Count == 1 ? (object)rows[0] : null;
            }
            set
            {
                var hide = Convert.ToBoolean(value);
                Sheet.CheckAllowed(IsEntireColumns && !IsEntireRows ? XLSheetProtectionElements.FormatColumns : XLSheetProtectionElements.FormatRows, "set the Hidden property");
                if (IsEntireColumns && !IsEntireRows)
                {
                    for (var c = C1; c <= C2; c++)
                    {
                        if (hide) Xl.Column(c).Hide(); else Xl.Column(c).Unhide();
                    }
                }
                else if (IsEntireRows)
                {
                    for (var r = R1; r <= R2; r++)
                    {
                        if (hide) Xl.Row(r).Hide(); else Xl.Row(r).Unhide();
                    }
                }
                else
                {
                    throw new COMException("Unable to set the Hidden property of the Range class");
                }
            }
        }

        public Font Font => new Font(this);

        public Borders Borders => new Borders(this);

        public Validation Validation => new Validation(this);

        public Hyperlinks Hyperlinks => new Hyperlinks(Sheet, this);

        /// <summary>The name whose range is exactly this range; throws when there is none, as Excel does.</summary>
        public object Name
        {
            get
            {
                var address = get_Address();
                var name = Sheet.Names.Cast<Name>().Concat(Sheet.Workbook.Names.Cast<Name>())
                    .FirstOrDefault(n => ((NameOver)n).TryRange(out var r) && r.Sheet == Sheet && r.get_Address() == address);
                return name ?? throw new COMException("Exception from HRESULT: 0x800A03EC");
            }
            set => Sheet.Workbook.Names.Add(value.ToString(), "=" + get_Address(External: true));
        }

        /// <summary>Makes this range the selection of its sheet (which must be active), its top-left cell active; raises SheetSelectionChange.</summary>
        public object Select()
        {
            if (Application.ActiveWorkbook != Sheet.Workbook || Sheet.Workbook.ActiveWorksheet != Sheet)
            {
                throw new COMException("Select method of Range class failed");
            }

            Sheet.SetSelection(this, new Range(Sheet, R1, C1, R1, C1));
            Application.OnSheetSelectionChange(this);
            return true;
        }

        public object Activate()
        {
            if (Application.ActiveWorkbook != Sheet.Workbook || Sheet.Workbook.ActiveWorksheet != Sheet)
            {
                throw new COMException("Activate method of Range class failed");
            }

            var selection = Sheet.SelectionRange;
            var inside = selection.R1 <= R1 && R1 <= selection.R2 && selection.C1 <= C1 && C1 <= selection.C2;
            Sheet.SetSelection(inside ? selection : this, new Range(Sheet, R1, C1, R1, C1));
            if (!inside)
            {
                Application.OnSheetSelectionChange(this);
            }

            return true;
        }

        public object Calculate()
        {
            ForEachUsedCell(cell =>
            {
                if (cell.HasFormula)
                {
                    cell.InvalidateFormula();
                }
            });
            // The whole workbook is recalculated, not just this range as in Excel.
            Sheet.Workbook.Recalculate();
            Application.OnAfterCalculate();
            return true;
        }

        public object ClearContents()
        {
            ForEachUsedCell(cell =>
            {
                Sheet.CheckWritable(cell);
                cell.Clear(XLClearOptions.Contents);
            });
            Application.OnSheetChange(this);
            return true;
        }

        public void ClearHyperlinks()
        {
            foreach (var link in Xl.Hyperlinks.ToList())
            {
                var a = link.Cell.Address;
                if (a.RowNumber >= R1 && a.RowNumber <= R2 && a.ColumnNumber >= C1 && a.ColumnNumber <= C2)
                {
                    Xl.Hyperlinks.Delete(link);
                }
            }
        }

        /// <summary>Copies to Destination now, or (without one) onto the application's clipboard for PasteSpecial or Insert.</summary>
        public object Copy(object Destination = null)
        {
            if (Destination is Range destination)
            {
                destination.PasteFrom(this, XlPasteType.xlPasteAll);
                return true;
            }

            Application.CutCopyRange = this;
            return true;
        }

        public object PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone,
            object SkipBlanks = null, object Transpose = null)
        {
            // Operation, SkipBlanks and Transpose are ignored: no arithmetic paste, blanks
            // overwrite, and nothing is transposed.
            var source = Application.CutCopyRange ?? throw new COMException("PasteSpecial method of Range class failed");
            PasteFrom(source, Paste);
            return true;
        }

        /// <summary>Inserts cells (entire rows or columns when the range spans them), moving the others down or right; after a Copy the copied cells are inserted.</summary>
        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            var copied = Application.CutCopyRange;
            var right = Shift is XlInsertShiftDirection direction ? direction == XlInsertShiftDirection.xlShiftToRight : !IsEntireRows && (IsEntireColumns || RowCount > ColumnCount);
            if (copied != null && copied.Sheet.Workbook != Sheet.Workbook)
            {
                copied = null;
            }

            Range inserted;
            Sheet.CheckAllowed(IsEntireColumns && !IsEntireRows ? XLSheetProtectionElements.InsertColumns : XLSheetProtectionElements.InsertRows, "insert cells");
            if (IsEntireRows)
            {
                var count = copied != null && copied.IsEntireRows ? copied.RowCount : RowCount;
                Xl.Row(R1).InsertRowsAbove(count);
                inserted = new Range(Sheet, R1, 1, R1 + count - 1, _Worksheet.MaxColumns, RangeKind.Rows);
            }
            else if (IsEntireColumns)
            {
                var count = copied != null && copied.IsEntireColumns ? copied.ColumnCount : ColumnCount;
                Xl.Column(C1).InsertColumnsBefore(count);
                inserted = new Range(Sheet, 1, C1, _Worksheet.MaxRows, C1 + count - 1, RangeKind.Columns);
            }
            else if (right)
            {
                XlRange.InsertColumnsBefore(ColumnCount);
                inserted = this;
            }
            else
            {
                XlRange.InsertRowsAbove(RowCount);
                inserted = this;
            }

            if (copied != null)
            {
                var source = copied;
                if (copied.Sheet == Sheet && inserted.IsEntireRows && copied.R1 >= inserted.R1)
                {
                    source = new Range(Sheet, copied.R1 + inserted.RowCount, copied.C1, copied.R2 + inserted.RowCount, copied.C2, copied.Kind);
                }
                else if (copied.Sheet == Sheet && inserted.IsEntireColumns && copied.C1 >= inserted.C1)
                {
                    source = new Range(Sheet, copied.R1, copied.C1 + inserted.ColumnCount, copied.R2, copied.C2 + inserted.ColumnCount, copied.Kind);
                }

                inserted.PasteFrom(source, XlPasteType.xlPasteAll);
                Application.CutCopyRange = null;
            }

            return true;
        }

        /// <summary>Deletes the cells (entire rows or columns when the range spans them), moving the others up or left.</summary>
        public object Delete(object Shift = null)
        {
            Sheet.CheckAllowed(IsEntireColumns && !IsEntireRows ? XLSheetProtectionElements.DeleteColumns : XLSheetProtectionElements.DeleteRows, "delete cells");
            if (IsEntireRows)
            {
                Xl.Rows(R1, R2).Delete();
            }
            else if (IsEntireColumns)
            {
                Xl.Columns(C1, C2).Delete();
            }
            else
            {
                var left = Shift != null ? Convert.ToInt32(Shift) == -4159 : ColumnCount < RowCount;
                XlRange.Delete(left ? XLShiftDeletedCells.ShiftCellsLeft : XLShiftDeletedCells.ShiftCellsUp);
            }

            return true;
        }

        /// <summary>Finds the first cell after After (the top-left cell by default), wrapping round, whose value or formula matches What.</summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            object SearchDirection = null, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            var what = Convert.ToString(What, CultureInfo.CurrentCulture) ?? "";
            // Each call uses its own arguments or these defaults, whereas Excel remembers LookIn,
            // LookAt, SearchOrder and MatchCase from the previous Find; MatchByte and SearchFormat
            // are ignored.
            var whole = LookAt is XlLookAt lookAt && lookAt == XlLookAt.xlWhole;
            var matchCase = MatchCase is bool mc && mc;
            var formulas = !(LookIn is XlFindLookIn lookIn) || lookIn == XlFindLookIn.xlFormulas;
            var byColumns = SearchOrder is XlSearchOrder order && order == XlSearchOrder.xlByColumns;
            var previous = SearchDirection is XlSearchDirection direction && direction == XlSearchDirection.xlPrevious;
            var lastRow = Math.Min(R2, Math.Max(R1, LastUsedRow()));
            var lastColumn = Math.Min(C2, Math.Max(C1, LastUsedColumn()));
            var cells = new List<(int, int)>();
            if (byColumns)
            {
                for (var c = C1; c <= lastColumn; c++)
                    for (var r = R1; r <= lastRow; r++)
                        cells.Add((r, c));
            }
            else
            {
                for (var r = R1; r <= lastRow; r++)
                    for (var c = C1; c <= lastColumn; c++)
                        cells.Add((r, c));
            }

            if (previous)
            {
                cells.Reverse();
            }

            var after = After as Range;
            var start = after == null ? (previous ? cells.Count - 1 : 0) : cells.IndexOf((after.R1, after.C1));
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (var n = 1; n <= cells.Count; n++)
            {
                var (r, c) = cells[(start + n) % cells.Count];
                var cell = Xl.Cell(r, c);
                var texts = formulas && cell.HasFormula ? new[] { "=" + cell.FormulaA1 } : new[] { SafeFormatted(cell), ConstantText(cell) };
                // What is matched as literal text, so "*" and "?" are not wildcards as they are in
                // Excel.
                if (texts.Any(t => t != null && (whole ? string.Equals(t, what, comparison) : t.IndexOf(what, comparison) >= 0)))
                {
                    return new Range(Sheet, r, c, r, c);
                }
            }

            return null;
        }

        /// <summary>Sorts the rows (or, by rows orientation, the columns) by up to three keys; Key1..Key3 are cells or columns of the sheet.</summary>
        public object Sort(object Key1 = null, XlSortOrder Order1 = XlSortOrder.xlAscending, object Key2 = null, object Type = null,
            XlSortOrder Order2 = XlSortOrder.xlAscending, object Key3 = null, XlSortOrder Order3 = XlSortOrder.xlAscending,
            XlYesNoGuess Header = XlYesNoGuess.xlNo, object OrderCustom = null, object MatchCase = null,
            XlSortOrientation Orientation = XlSortOrientation.xlSortColumns, XlSortMethod SortMethod = XlSortMethod.xlPinYin,
            XlSortDataOption DataOption1 = XlSortDataOption.xlSortNormal, XlSortDataOption DataOption2 = XlSortDataOption.xlSortNormal,
            XlSortDataOption DataOption3 = XlSortDataOption.xlSortNormal)
        {
            if (Xl.MergedRanges.Any(m => m.RangeAddress.FirstAddress.RowNumber <= R2 && m.RangeAddress.LastAddress.RowNumber >= R1
                                         && m.RangeAddress.FirstAddress.ColumnNumber <= C2 && m.RangeAddress.LastAddress.ColumnNumber >= C1))
            {
                throw new COMException("This operation requires the merged cells to be identically sized.");
            }

            // xlGuess is treated like xlNo, so no header row is detected, unlike Excel; Type,
            // OrderCustom, SortMethod and the DataOptions are ignored.
            var first = Header == XlYesNoGuess.xlYes ? R1 + 1 : R1;
            var lastRow = IsEntireColumns ? Math.Max(first, LastUsedRow()) : R2;
            var lastColumn = IsEntireRows ? Math.Max(C1, LastUsedColumn()) : C2;
            if (lastRow <= first && Orientation == XlSortOrientation.xlSortColumns)
            {
                return true;
            }

            var range = Xl.Range(first, C1, lastRow, lastColumn);
            var keys = new List<string>();
            foreach (var (key, order) in new[] { (Key1, Order1), (Key2, Order2), (Key3, Order3) })
            {
                var keyRange = key as Range ?? (key is string address ? Sheet.get_Range(address) : null);
                if (keyRange == null)
                {
                    continue;
                }

                var index = Orientation == XlSortOrientation.xlSortRows ? keyRange.R1 - first + 1 : keyRange.C1 - C1 + 1;
                keys.Add(index + (order == XlSortOrder.xlDescending ? " DESC" : " ASC"));
            }

            if (Orientation == XlSortOrientation.xlSortRows)
            {
                // Sorting by rows uses Order1 alone over the whole range and ignores the keys,
                // whereas Excel sorts the columns by the given key rows.
                range.SortLeftToRight(Order1 == XlSortOrder.xlDescending ? XLSortOrder.Descending : XLSortOrder.Ascending, MatchCase is bool m && m, true);
            }
            else if (keys.Count > 0)
            {
                range.Sort(string.Join(", ", keys), XLSortOrder.Ascending, MatchCase is bool m && m, true);
            }
            else
            {
                range.Sort();
            }

            return true;
        }

        /// <summary>
        /// Finds the value of ChangingCell that makes this formula cell equal Goal, by secant
        /// iteration over ClosedXML's recalculation; leaves the best value found in ChangingCell.
        /// </summary>
        public bool GoalSeek(object Goal, Range ChangingCell)
        {
            var target = Cell(R1, C1);
            if (!target.HasFormula)
            {
                throw new COMException("Reference must be to a single cell that contains a formula.");
            }

            if (ChangingCell == null || ChangingCell.Cell(ChangingCell.R1, ChangingCell.C1).HasFormula)
            {
                throw new COMException("Cell must contain a value.");
            }

            var goal = Convert.ToDouble(Goal, CultureInfo.InvariantCulture);
            var changing = ChangingCell.Cell(ChangingCell.R1, ChangingCell.C1);
            double Evaluate(double x)
            {
                Sheet.CheckWritable(changing);
                changing.Value = x;
                Sheet.Workbook.Xl.RecalculateAllFormulas();
                var value = target.Value;
                if (!value.IsNumber)
                {
                    return double.NaN;
                }

                return value.GetNumber() - goal;
            }

            var x0 = changing.Value.IsNumber ? changing.Value.GetNumber() : 0d;
            var x1 = x0 == 0 ? 0.01 : x0 * 1.01;
            var f0 = Evaluate(x0);
            var f1 = Evaluate(x1);
            var best = Math.Abs(f0) <= Math.Abs(f1) || double.IsNaN(f1) ? (x0, f0) : (x1, f1);
            for (var i = 0; i < 100 && !double.IsNaN(f0) && !double.IsNaN(f1); i++)
            {
                if (Math.Abs(f1) < 1e-7)
                {
                    best = (x1, f1);
                    break;
                }

                if (f1 == f0)
                {
                    x1 += x1 == 0 ? 0.001 : x1 * 0.001;
                    f1 = Evaluate(x1);
                    continue;
                }

                var x2 = x1 - f1 * (x1 - x0) / (f1 - f0);
                x0 = x1;
                f0 = f1;
                x1 = x2;
                f1 = Evaluate(x1);
                if (!double.IsNaN(f1) && Math.Abs(f1) < Math.Abs(best.Item2))
                {
                    best = (x1, f1);
                }
            }

            Evaluate(best.Item1);
            Application.OnAfterCalculate();
            Application.OnSheetChange(ChangingCell);
            return !double.IsNaN(best.Item2) && Math.Abs(best.Item2) < 1e-3;
        }

        public object AutoFit()
        {
            try
            {
                // A plain block of cells is fitted by its rows here, whereas Excel's AutoFit fails
                // on a range that is not rows or columns.
                if (Kind == RangeKind.Columns || IsEntireColumns)
                {
                    for (var c = C1; c <= C2; c++) Xl.Column(c).AdjustToContents();
                }
                else
                {
                    for (var r = R1; r <= Math.Min(R2, Math.Max(R1, LastUsedRow())); r++) Xl.Row(r).AdjustToContents();
                }
            }
            catch (Exception)
            {
                // Without the fonts to measure with, the sizes stay as they are.
            }

            return true;
        }

        public IEnumerator GetEnumerator()
        {
            if (Kind == RangeKind.Rows)
            {
                for (var r = R1; r <= R2; r++) yield return new Range(Sheet, r, C1, r, C2, RangeKind.Rows);
                yield break;
            }

            if (Kind == RangeKind.Columns)
            {
                for (var c = C1; c <= C2; c++) yield return new Range(Sheet, R1, c, R2, c, RangeKind.Columns);
                yield break;
            }

            for (var r = R1; r <= R2; r++)
                for (var c = C1; c <= C2; c++)
                    yield return new Range(Sheet, r, c, r, c);
        }

        internal bool Contains(int row, int column) => row >= R1 && row <= R2 && column >= C1 && column <= C2;

        internal IXLCell Cell(int row, int column) => Xl.Cell(row, column);

        internal void PasteFrom(Range source, XlPasteType paste)
        {
            var rows = source.PasteSize(RowCount, source.RowCount, source.LastUsedRow());
            var columns = source.PasteSize(ColumnCount, source.ColumnCount, source.LastUsedColumn(), true);
            var changed = false;
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    var from = source.Cell(source.R1 + r % source.RowCount, source.C1 + c % source.ColumnCount);
                    var to = Cell(R1 + r, C1 + c);
                    switch (paste)
                    {
                        case XlPasteType.xlPasteValues:
                            Sheet.CheckWritable(to);
                            to.Value = SafeValue(from);
                            changed = true;
                            break;
                        case XlPasteType.xlPasteFormats:
                            to.Style = from.Style;
                            break;
                        case XlPasteType.xlPasteFormulas:
                        case XlPasteType.xlPasteFormulasAndNumberFormats:
                            Sheet.CheckWritable(to);
                            if (from.HasFormula) to.FormulaR1C1 = from.FormulaR1C1; else to.Value = from.Value;
                            if (paste == XlPasteType.xlPasteFormulasAndNumberFormats) to.Style.NumberFormat.Format = from.Style.NumberFormat.Format;
                            changed = true;
                            break;
                        default:
                            Sheet.CheckWritable(to);
                            if (from.HasFormula) to.FormulaR1C1 = from.FormulaR1C1; else to.Value = from.Value;
                            to.Style = from.Style;
                            changed = true;
                            break;
                    }
                }
            }

            if (changed)
            {
                Application.OnSheetChange(new Range(Sheet, R1, C1, R1 + rows - 1, C1 + columns - 1));
            }
        }

        /// <summary>How many rows (or columns) a paste covers: the destination when it is a multiple of the source, else the source, clipped to what is used.</summary>
        private int PasteSize(int destination, int source, int lastUsed, bool columns = false)
        {
            var size = destination > source && destination % source == 0 ? destination : source;
            var full = columns ? _Worksheet.MaxColumns : _Worksheet.MaxRows;
            if (size == full)
            {
                size = System.Math.Max(1, lastUsed - (columns ? C1 : R1) + 1);
            }

            return size;
        }

        internal int LastUsedRow() => Xl.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber() ?? 1;

        internal int LastUsedColumn() => Xl.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber() ?? 1;

        private Range ToRange(object cell)
        {
            if (cell is Range range)
            {
                return range;
            }

            var text = (cell?.ToString() ?? "").Trim().TrimStart('=').Replace("$", "");
            var bang = text.LastIndexOf('!');
            if (bang >= 0)
            {
                return Application.ResolveReference(text);
            }

            var name = Sheet.Workbook.FindName(text, Sheet);
            if (name != null)
            {
                return name.RefersToRange;
            }

            var parts = text.Split(':');
            var first = ParseRef(parts[0], true);
            var last = parts.Length > 1 ? ParseRef(parts[1], false) : first;
            var r1 = System.Math.Min(first.row, last.row);
            var r2 = System.Math.Max(first.row, last.row);
            var c1 = System.Math.Min(first.col, last.col);
            var c2 = System.Math.Max(first.col, last.col);
            var kind = c1 == 1 && c2 == _Worksheet.MaxColumns ? RangeKind.Rows : r1 == 1 && r2 == _Worksheet.MaxRows ? RangeKind.Columns : RangeKind.Cells;
            return new Range(Sheet, R1 + r1 - 1, C1 + c1 - 1, R1 + r2 - 1, C1 + c2 - 1, kind);
        }

        private static (int row, int col) ParseRef(string text, bool start)
        {
            var letters = new string(text.TakeWhile(char.IsLetter).ToArray());
            var digits = text.Substring(letters.Length);
            if (letters.Length == 0 && int.TryParse(digits, out var onlyRow))
            {
                return (onlyRow, start ? 1 : _Worksheet.MaxColumns);
            }

            if (digits.Length == 0 && letters.Length > 0 && letters.Length <= 3)
            {
                return (start ? 1 : _Worksheet.MaxRows, XLHelper.GetColumnNumberFromLetter(letters));
            }

            if (letters.Length == 0 || letters.Length > 3 || !int.TryParse(digits, out var row))
            {
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            }

            return (row, XLHelper.GetColumnNumberFromLetter(letters));
        }

        private static string Col(int column, bool absolute) => (absolute ? "$" : "") + XLHelper.GetColumnLetterFromNumber(column);

        internal static bool IsMissing(object value) => value == null || value is System.Reflection.Missing;

        private object Read(bool withDates)
        {
            if (R1 == R2 && C1 == C2)
            {
                return ToCom(Cell(R1, C1), withDates);
            }

            return Map(cell => ToCom(cell, withDates));
        }

        /// <summary>One value for a single cell, else a 1-based array (clipped to the used area for entire rows or columns).</summary>
        private object Map(Func<IXLCell, object> read)
        {
            if (R1 == R2 && C1 == C2)
            {
                return read(Cell(R1, C1));
            }

            var rows = IsEntireColumns ? System.Math.Max(1, LastUsedRow()) - R1 + 1 : RowCount;
            var columns = IsEntireRows ? System.Math.Max(1, LastUsedColumn()) - C1 + 1 : ColumnCount;
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    values[r + 1, c + 1] = read(Cell(R1 + r, C1 + c));
                }
            }

            return values;
        }

        private object Agree(Func<IXLCell, bool> read)
        {
            var rows = System.Math.Min(RowCount, System.Math.Max(1, LastUsedRow() - R1 + 1));
            var columns = System.Math.Min(ColumnCount, System.Math.Max(1, LastUsedColumn() - C1 + 1));
            bool? all = null;
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    var value = read(Cell(R1 + r, C1 + c));
                    if (all.HasValue && all.Value != value)
                    {
                        return null;
                    }

                    all = value;
                }
            }

            return all ?? false;
        }

        /// <summary>Writes one value to every cell, or an array (any lower bounds) cell by cell; raises SheetChange once.</summary>
        private void Write(object value, bool formula)
        {
            if (value is Array array && array.Rank == 2)
            {
                var rows = System.Math.Min(array.GetLength(0), RowCount);
                var columns = System.Math.Min(array.GetLength(1), ColumnCount);
                for (var r = 0; r < RowCount; r++)
                {
                    for (var c = 0; c < ColumnCount; c++)
                    {
                        var cell = Cell(R1 + r, C1 + c);
                        Sheet.CheckWritable(cell);
                        var item = r < rows && c < columns ? array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c) : ErrorValue(XLError.NoValueAvailable);
                        SetCell(cell, item);
                    }
                }
            }
            else if (value is Array list && list.Rank == 1)
            {
                // Only the top row is written, and columns past the array's end are cleared,
                // whereas Excel repeats a one-dimensional array down every row of the range and
                // fills extra columns with #N/A.
                for (var c = 0; c < ColumnCount; c++)
                {
                    var cell = Cell(R1, C1 + c);
                    Sheet.CheckWritable(cell);
                    SetCell(cell, c < list.Length ? list.GetValue(list.GetLowerBound(0) + c) : null);
                }
            }
            else
            {
                // More than a million cells, such as an entire column of 1,048,576 rows, throws
                // here, whereas Excel writes one value to an entire column.
                if ((long)RowCount * ColumnCount > 1000000)
                {
                    throw new COMException("Not enough memory to write to an entire row or column range.");
                }

                ForEachCell(cell =>
                {
                    Sheet.CheckWritable(cell);
                    SetCell(cell, value);
                });
            }

            Application.OnSheetChange(this);
        }

        internal static void SetCell(IXLCell cell, object value)
        {
            switch (value)
            {
                case null:
                case System.Reflection.Missing _:
                    cell.Clear(XLClearOptions.Contents);
                    break;
                case string text when text.Length > 1 && text[0] == '=':
                    // Formula (not Formula2) already intersects implicitly, so Excel takes an "@"
                    // there as written; ClosedXML's parser has no "@", so it is dropped outside quotes.
                    cell.FormulaA1 = System.Text.RegularExpressions.Regex.Replace(text.Substring(1), "(\"[^\"]*\"|'[^']*')|@", m => m.Groups[1].Value);
                    break;
                case string text when text.StartsWith("'"):
                    cell.Value = text.Substring(1);
                    cell.Style.IncludeQuotePrefix = true;
                    break;
                case string text:
                    if (text.Length == 0)
                    {
                        cell.Clear(XLClearOptions.Contents);
                    }
                    else if (cell.Style.NumberFormat.Format != "@" && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                    {
                        cell.Value = number;
                    }
                    else if (cell.Style.NumberFormat.Format != "@" && (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || text.Equals("FALSE", StringComparison.OrdinalIgnoreCase)))
                    {
                        cell.Value = text.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
                    }
                    else if (cell.Style.NumberFormat.Format != "@" && LooksLikeDate(text) && DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date) && date.Year >= 1900)
                    {
                        cell.Value = date;
                    }
                    else
                    {
                        cell.Value = text;
                    }

                    break;
                case bool b:
                    cell.Value = b;
                    break;
                case DateTime d:
                    cell.Value = d;
                    break;
                case TimeSpan t:
                    cell.Value = t;
                    break;
                case int error when IsErrorCode(error):
                    cell.Value = FromErrorCode(error);
                    break;
                case IConvertible convertible when IsNumeric(value):
                    cell.Value = convertible.ToDouble(CultureInfo.InvariantCulture);
                    break;
                default:
                    cell.Value = value.ToString();
                    break;
            }
        }

        /// <summary>Day, month and year as three numbers (a month name may stand for one) split by '/' or '-', e.g. 30/06/2024; "4-1000" stays text.</summary>
        private static bool LooksLikeDate(string text)
        {
            var parts = text.Trim().Split(' ')[0].Split('/', '-');
            return parts.Length == 3 && parts.All(p => p.Length > 0 && p.Length <= 4) && parts.Count(p => p.All(char.IsDigit)) >= 2;
        }

        private static bool IsNumeric(object value) =>
            value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long
            || value is ulong || value is float || value is double || value is decimal;

        /// <summary>Converts a ClosedXML value as COM hands it over: null, double, string, bool, DateTime (Value only) or an Int32 error code.</summary>
        internal static object ToCom(IXLCell cell, bool withDates)
        {
            var value = SafeValue(cell);
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.Text: return value.GetText();
                case XLDataType.DateTime: return withDates ? (object)value.GetDateTime() : value.GetDateTime().ToOADate();
                case XLDataType.TimeSpan: return value.GetTimeSpan().TotalDays;
                case XLDataType.Error: return ErrorCode(value.GetError());
                default: return null;
            }
        }

        internal static XLCellValue SafeValue(IXLCell cell)
        {
            try
            {
                return cell.Value;
            }
            catch (Exception)
            {
                try
                {
                    return cell.CachedValue;
                }
                catch (Exception)
                {
                    return XLError.NameNotRecognized;
                }
            }
        }

        private static string SafeFormatted(IXLCell cell)
        {
            try
            {
                return cell.GetFormattedString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ConstantText(IXLCell cell)
        {
            var value = SafeValue(cell);
            switch (value.Type)
            {
                case XLDataType.Blank: return "";
                case XLDataType.Number: return value.GetNumber().ToString(CultureInfo.CurrentCulture);
                case XLDataType.Boolean: return value.GetBoolean() ? "TRUE" : "FALSE";
                case XLDataType.DateTime: return value.GetDateTime().ToString(CultureInfo.CurrentCulture);
                default: return value.ToString();
            }
        }

        private static readonly Dictionary<XLError, int> ErrorCodes = new Dictionary<XLError, int>
        {
            { XLError.NullValue, -2146826288 },
            { XLError.DivisionByZero, -2146826281 },
            { XLError.IncompatibleValue, -2146826273 },
            { XLError.CellReference, -2146826265 },
            { XLError.NameNotRecognized, -2146826259 },
            { XLError.NumberInvalid, -2146826252 },
            { XLError.NoValueAvailable, -2146826246 }
        };

        private static int ErrorCode(XLError error) => ErrorCodes.TryGetValue(error, out var code) ? code : -2146826273;

        private static bool IsErrorCode(int value) => ErrorCodes.ContainsValue(value);

        private static XLError FromErrorCode(int code) => ErrorCodes.First(e => e.Value == code).Key;

        private static object ErrorValue(XLError error) => ErrorCode(error);

        private void ForEachCell(Action<IXLCell> action)
        {
            for (var r = R1; r <= R2; r++)
                for (var c = C1; c <= C2; c++)
                    action(Cell(r, c));
        }

        /// <summary>Cells of the range within the used area (entire rows or columns are not walked to the sheet's end).</summary>
        private void ForEachUsedCell(Action<IXLCell> action)
        {
            var lastRow = System.Math.Min(R2, System.Math.Max(R1, LastUsedRow()));
            var lastColumn = System.Math.Min(C2, System.Math.Max(C1, LastUsedColumn()));
            for (var r = R1; r <= lastRow; r++)
                for (var c = C1; c <= lastColumn; c++)
                    action(Cell(r, c));
        }

        /// <summary>Formats apply to whole rows or columns through ClosedXML's row and column styles.</summary>
        internal void ForEachStyleCell(Action<IXLCell> action)
        {
            Sheet.CheckAllowed(XLSheetProtectionElements.FormatCells, "format cells");
            if (IsEntireRows || IsEntireColumns)
            {
                ForEachUsedCell(action);
                return;
            }

            ForEachCell(action);
        }
    }
}
