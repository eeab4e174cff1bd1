using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Reads and writes named ranges, cells and the header columns of a sheet. Each method can be
    /// called as a static or as an extension (RangeExtensions holds the extension forms of those
    /// that are also called unqualified). A name that cannot be found gives null (or the default
    /// value) instead of an error.
    /// </summary>
    public static class RangeUtils
    {
        /// <summary>
        /// The range of a workbook-level name, e.g. "Cl_Name", or of a sheet-qualified name, e.g.
        /// "Index!Tm_Status". Null when the name is missing or refers to nothing (#REF!).
        /// </summary>
        public static Range GetNamedRange(Workbook workbook, string name)
        {
            if (workbook == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            return RefersTo(GetWorkbookName(workbook, name));
        }

        /// <summary>
        /// The range of a name on this sheet: its sheet-level name first, else a workbook-level name
        /// that refers to a range on this sheet. A sheet-qualified name, e.g. "Sheet1!Tm_Status", is
        /// looked up as written.
        /// </summary>
        public static Range GetNamedRange(Worksheet sheet, string name)
        {
            if (sheet == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            return RefersTo(GetName(sheet, name));
        }

        /// <summary>
        /// The range the name refers to, or null when it refers to nothing (#REF!); the name is
        /// released.
        /// </summary>
        private static Range RefersTo(Name namedRange)
        {
            try
            {
                return namedRange?.RefersToRange;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref namedRange, "namedRange", false);
            }
        }

        /// <summary>
        /// The Name object for a name on this sheet, found as GetNamedRange finds it; null when
        /// there is none.
        /// </summary>
        public static Name GetName(this Worksheet sheet, string name)
        {
            if (sheet == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            var workbook = sheet.Parent as Workbook;

            if (name.Contains("!"))
            {
                return GetWorkbookName(workbook, name);
            }

            var found = FindName(sheet.Names, name);
            if (found != null)
            {
                return found;
            }

            found = GetWorkbookName(workbook, "'" + sheet.Name + "'!" + name);
            if (found != null)
            {
                return found;
            }

            // A workbook-level name is only taken when it points at this sheet.
            found = GetWorkbookName(workbook, name);
            if (found != null && !IsOnSheet(found, sheet))
            {
                ComHelper.ReleaseCom(ref found, "name", false);
            }

            return found;
        }

        private static Name GetWorkbookName(Workbook workbook, string name)
        {
            if (workbook == null)
            {
                return null;
            }

            Names names = null;
            try
            {
                names = workbook.Names;
                return FindName(names, name);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", false);
            }
        }

        private static Name FindName(Names names, string name)
        {
            try
            {
                var found = names.Item(name);
                if (found != null && found.Value != null && found.Value.Contains("#REF!"))
                {
                    ComHelper.ReleaseCom(ref found, "name", false);
                }

                return found;
            }
            catch (Exception)
            {
                // Names.Item throws for a name that does not exist.
                return null;
            }
        }

        private static bool IsOnSheet(Name name, Worksheet sheet)
        {
            Range range = null;
            Worksheet rangeSheet = null;
            try
            {
                range = name.RefersToRange;
                rangeSheet = range?.Worksheet;
                return rangeSheet != null && rangeSheet.Name == sheet.Name;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                ComHelper.ReleaseCom(ref rangeSheet, "rangeSheet", false);
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// Drops the sheet part of a sheet-level name, so "'My Sheet'!Tm_Status" gives "Tm_Status".
        /// </summary>
        public static string CleanseSheetLevelNamedRange(this string rangeName)
        {
            if (string.IsNullOrEmpty(rangeName))
            {
                return rangeName;
            }

            var index = rangeName.LastIndexOf('!');
            return index >= 0 ? rangeName.Substring(index + 1) : rangeName;
        }

        /// <summary>
        /// The header columns of a sheet: one entry for each column of the used range, named by its
        /// row 1 text (empty for a blank header).
        /// </summary>
        public static List<ColumnInfo> GetColumnInfo(Worksheet sheet)
        {
            var columns = new List<ColumnInfo>();
            if (sheet == null)
            {
                return columns;
            }

            Range used = null;
            Range headerRow = null;
            try
            {
                used = sheet.UsedRange;
                var lastColumn = used.Column + used.Columns.Count - 1;
                headerRow = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1, lastColumn]];

                var values = headerRow.Value2;
                if (values is object[,] array)
                {
                    var rowIndex = array.GetLowerBound(0);
                    var first = array.GetLowerBound(1);
                    for (var i = first; i <= array.GetUpperBound(1); i++)
                    {
                        columns.Add(new ColumnInfo { Name = array[rowIndex, i]?.ToString().Trim() ?? string.Empty, Value = i - first + 1 });
                    }
                }
                else
                {
                    columns.Add(new ColumnInfo { Name = values?.ToString().Trim() ?? string.Empty, Value = 1 });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to read the columns of {sheetName}", sheet.Name);
            }
            finally
            {
                ComHelper.ReleaseCom(ref headerRow, "headerRow", false);
                ComHelper.ReleaseCom(ref used, "used", false);
            }

            return columns;
        }

        /// <summary>
        /// The column number of a header, e.g. "Links"; null when the sheet has no such header.
        /// </summary>
        public static int? GetColumnInt(List<ColumnInfo> columns, string columnName)
        {
            var column = columns?.FirstOrDefault(c => c.Name == columnName);
            return column?.Value;
        }

        /// <summary>
        /// The value of the cell on the given row under a header; null when the header is missing.
        /// </summary>
        public static object GetColumnValue(this List<ColumnInfo> columns, string columnName, Worksheet sheet, int row)
        {
            var column = GetColumnInt(columns, columnName);
            if (!column.HasValue)
            {
                return null;
            }

            Range cell = null;
            try
            {
                cell = sheet.Cells[row, column.Value] as Range;
                return cell?.Value2;
            }
            finally
            {
                ComHelper.ReleaseCom(ref cell, "cell", false);
            }
        }

        public static string GetColumnValueString(this List<ColumnInfo> columns, string columnName, Worksheet sheet, int row)
        {
            return GetColumnValue(columns, columnName, sheet, row)?.ToString();
        }

        /// <summary>
        /// The value of a named range as text; the first cell's for a range of several cells. Null
        /// when the name is missing or the cell is empty.
        /// </summary>
        public static string GetRangeValue(this Workbook workbook, string rangeName)
        {
            return GetRangeValueObject(workbook, rangeName)?.ToString();
        }

        public static string GetRangeValue(this Worksheet sheet, string rangeName)
        {
            return GetRangeValueObject(sheet, rangeName)?.ToString();
        }

        public static T GetRangeValue<T>(this Workbook workbook, string rangeName)
        {
            return ConvertRangeValue<T>(GetRangeValueObject(workbook, rangeName));
        }

        public static T GetRangeValue<T>(this Worksheet sheet, string rangeName)
        {
            return ConvertRangeValue<T>(GetRangeValueObject(sheet, rangeName));
        }

        /// <summary>
        /// The raw value (Value2) of a named range: dates come as OLE Automation doubles.
        /// </summary>
        public static object GetRangeValueObject(this Workbook workbook, string rangeName)
        {
            var range = GetNamedRange(workbook, rangeName);
            return ReadFirstValue(ref range);
        }

        public static object GetRangeValueObject(this Worksheet sheet, string rangeName)
        {
            var range = GetNamedRange(sheet, rangeName);
            return ReadFirstValue(ref range);
        }

        private static object ReadFirstValue(ref Range range)
        {
            if (range == null)
            {
                return null;
            }

            try
            {
                var value = range.Value2;
                if (value is object[,] array)
                {
                    return array[array.GetLowerBound(0), array.GetLowerBound(1)];
                }

                return value;
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// Empty cells give default(T). Enums are read by name or number, so a value written from an
        /// enum (stored by Excel as its number) reads back.
        /// </summary>
        private static T ConvertRangeValue<T>(object value)
        {
            if (value == null || (value is string text && string.IsNullOrWhiteSpace(text)))
            {
                return default(T);
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

            if (type.IsEnum)
            {
                return value is double number
                    ? (T)Enum.ToObject(type, (int)number)
                    : (T)Enum.Parse(type, value.ToString().Replace(" ", ""), true);
            }

            if (type == typeof(string))
            {
                return (T)(object)value.ToString();
            }

            if (type == typeof(bool) && value is string boolText)
            {
                return (T)(object)bool.Parse(boolText.Trim());
            }

            return (T)ReflectionUtils.ConvertValue(value, type);
        }

        public static string GetRangeFormula(this Worksheet sheet, string rangeName)
        {
            var range = GetNamedRange(sheet, rangeName);
            try
            {
                return range?.Formula?.ToString();
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// The values of every name on the sheet, keyed by the name without its sheet part.
        /// </summary>
        public static RangeValueCollectionCache GetRangeValueCollectionCache(this Worksheet sheet)
        {
            var values = new List<KeyValuePair<string, object>>();
            var workbook = sheet.Parent as Workbook;
            Names names = null;
            try
            {
                names = workbook.Names;
                for (var i = 1; i <= names.Count; i++)
                {
                    var name = names.Item(i);
                    Range range = null;
                    try
                    {
                        if (name.Value == null || name.Value.Contains("#REF!"))
                        {
                            continue;
                        }

                        range = name.RefersToRange;
                        if (range != null && range.Worksheet.Name == sheet.Name)
                        {
                            var key = CleanseSheetLevelNamedRange(name.Name);
                            if (values.All(v => v.Key != key))
                            {
                                values.Add(new KeyValuePair<string, object>(key, ReadFirstValue(ref range)));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Names that refer to a constant or formula have no range.
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref range, "range", false);
                        ComHelper.ReleaseCom(ref name, "name", false);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", false);
            }

            return RangeValueCollectionCache.CreateSheetRangeValueCollection(sheet.Name, values);
        }

        /// <summary>
        /// Writes a value into a named range. A missing name is logged and nothing is written.
        /// </summary>
        public static void UpdateRange(this Workbook workbook, string rangeName, object value, UpdateValueType valueType = UpdateValueType.Value)
        {
            var range = GetNamedRange(workbook, rangeName);
            if (range == null)
            {
                Log.Warning("Named range {rangeName} not found, value not updated.", rangeName);
                return;
            }

            WriteRange(ref range, value, valueType);
        }

        public static void UpdateRange(this Worksheet sheet, string rangeName, object value, UpdateValueType valueType = UpdateValueType.Value)
        {
            var range = GetNamedRange(sheet, rangeName);
            if (range == null)
            {
                Log.Warning("Named range {rangeName} not found on {sheetName}, value not updated.", rangeName, sheet?.Name);
                return;
            }

            WriteRange(ref range, value, valueType);
        }

        public static void UpdateRange(this Worksheet sheet, int row, int column, object value, UpdateValueType valueType = UpdateValueType.Value)
        {
            var range = sheet.Cells[row, column] as Range;
            WriteRange(ref range, value, valueType);
        }

        private static void WriteRange(ref Range range, object value, UpdateValueType valueType)
        {
            try
            {
                switch (valueType)
                {
                    case UpdateValueType.Formula:
                        range.Formula = value?.ToString() ?? string.Empty;
                        break;
                    case UpdateValueType.Date:
                        range.Value2 = value is DateTime date ? date.ToOADate() : value;
                        break;
                    default:
                        // Excel stores an enum as its number.
                        range.Value2 = value is Enum ? Convert.ToInt32(value) : value;
                        break;
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// Writes a value into a cell and names that cell, creating the workbook-level name when it
        /// does not exist yet.
        /// </summary>
        public static void CreateOrUpdateRange(this Worksheet sheet, string rangeName, int row, int column, object value, UpdateValueType valueType = UpdateValueType.Value)
        {
            var existing = GetNamedRange(sheet, rangeName);
            if (existing == null)
            {
                var workbook = sheet.Parent as Workbook;
                Names names = null;
                Name name = null;
                try
                {
                    names = workbook.Names;
                    name = names.Add(rangeName, $"='{sheet.Name}'!${GetColumnLetter(column)}${row}");

                    if (AppState.NamedRanges.TryGetValue(workbook.Name, out var cached) && !cached.ContainsKey(rangeName))
                    {
                        cached.Add(rangeName, new List<string> { rangeName });
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref name, "name", false);
                    ComHelper.ReleaseCom(ref names, "names", false);
                }
            }
            else
            {
                ComHelper.ReleaseCom(ref existing, "existing", false);
            }

            UpdateRange(sheet, rangeName, value, valueType);
        }

        /// <summary>
        /// Clears the contents of a named range, keeping the name and formats.
        /// </summary>
        public static void ClearRange(this Worksheet sheet, string rangeName)
        {
            var range = GetNamedRange(sheet, rangeName);
            try
            {
                range?.ClearContents();
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// Writes a two-dimensional array into the sheet with its top left cell at row and column.
        /// </summary>
        public static void PasteArrayIntoRange(this Worksheet sheet, int row, int column, object[,] values)
        {
            if (values == null || values.GetLength(0) == 0 || values.GetLength(1) == 0)
            {
                return;
            }

            Range start = null;
            Range target = null;
            try
            {
                start = sheet.Cells[row, column] as Range;
                target = start.Resize[values.GetLength(0), values.GetLength(1)];
                target.Value2 = values;
            }
            finally
            {
                ComHelper.ReleaseCom(ref target, "target", false);
                ComHelper.ReleaseCom(ref start, "start", false);
            }
        }

        /// <summary>
        /// The first cell of the range, top to bottom, whose text is the value (or holds it, when
        /// lookAtWhole is false); null when there is none.
        /// </summary>
        public static Range FindSubRange(Range range, string value, bool lookAtWhole = true, bool matchCase = false)
        {
            if (range == null)
            {
                return null;
            }

            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var values = range.Value2;
            if (!(values is object[,] array))
            {
                array = new object[1, 1];
                array[0, 0] = values;
            }

            var rowBase = array.GetLowerBound(0);
            var columnBase = array.GetLowerBound(1);
            for (var r = rowBase; r <= array.GetUpperBound(0); r++)
            {
                for (var c = columnBase; c <= array.GetUpperBound(1); c++)
                {
                    var text = array[r, c]?.ToString();
                    if (text == null)
                    {
                        continue;
                    }

                    if (lookAtWhole ? string.Equals(text, value, comparison) : text.IndexOf(value, comparison) >= 0)
                    {
                        return range.Cells[r - rowBase + 1, c - columnBase + 1] as Range;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Points the drop-down of a named range on the sheet at a workbook list, e.g. Tm_Status at
        /// StatusDescriptions. showError makes a value outside the list an error.
        /// </summary>
        public static void RefreshValidationRange(this Worksheet sheet, string rangeName, string listName, bool showError)
        {
            var range = GetNamedRange(sheet, rangeName);
            if (range == null)
            {
                return;
            }

            Validation validation = null;
            try
            {
                validation = range.Validation;
                validation.Delete();
                validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, "=" + listName);
                validation.IgnoreBlank = true;
                validation.InCellDropdown = true;
                validation.ShowError = showError;
            }
            finally
            {
                ComHelper.ReleaseCom(ref validation, "validation", false);
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        /// <summary>
        /// The column letters of a column number, e.g. 28 gives "AB"; absolute adds "$" before them.
        /// </summary>
        public static string ConvertToLetter(this int column, bool absolute = false)
        {
            return (absolute ? "$" : string.Empty) + GetColumnLetter(column);
        }

        public static string ConvertToLetter(this int? column, bool absolute = false)
        {
            return column.HasValue ? ConvertToLetter(column.Value, absolute) : null;
        }

        public static string GetColumnLetter(this int column)
        {
            var letters = string.Empty;
            while (column > 0)
            {
                var remainder = (column - 1) % 26;
                letters = (char)('A' + remainder) + letters;
                column = (column - remainder - 1) / 26;
            }

            return letters;
        }

        public static void ReleaseRange(ref Range range)
        {
            ComHelper.ReleaseCom(ref range, "range", false);
        }
    }

    /// <summary>
    /// Extension forms of the RangeUtils lookups, plus the range and name lookups called only as
    /// extensions.
    /// </summary>
    public static class RangeExtensions
    {
        public static Range GetNamedRange(this Workbook workbook, string name) => RangeUtils.GetNamedRange(workbook, name);

        public static Range GetNamedRange(this Worksheet sheet, string name) => RangeUtils.GetNamedRange(sheet, name);

        public static List<ColumnInfo> GetColumnInfo(this Worksheet sheet) => RangeUtils.GetColumnInfo(sheet);

        public static int? GetColumnInt(this List<ColumnInfo> columns, string columnName) => RangeUtils.GetColumnInt(columns, columnName);

        public static Range FindSubRange(this Range range, string value, bool lookAtWhole = true, bool matchCase = false) =>
            RangeUtils.FindSubRange(range, value, lookAtWhole, matchCase);

        /// <summary>
        /// The address of the range with its sheet, e.g. "Index!$B$4", so ranges on different
        /// sheets never compare equal.
        /// </summary>
        public static string GetAddress(this Range range)
        {
            Worksheet sheet = null;
            try
            {
                sheet = range.Worksheet;
                return sheet.Name + "!" + range.Address;
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", false);
            }
        }

        /// <summary>
        /// The range of the first name on the sheet that starts with the prefix, e.g. a fixed-list
        /// name whose column numbers have changed; null when there is none.
        /// </summary>
        public static Range GetNamedRangeByPrefix(this Worksheet sheet, string prefix)
        {
            Names names = null;
            try
            {
                names = sheet.Names;
                for (var i = 1; i <= names.Count; i++)
                {
                    var name = names.Item(i);
                    try
                    {
                        if (RangeUtils.CleanseSheetLevelNamedRange(name.Name).StartsWith(prefix))
                        {
                            return name.RefersToRange;
                        }
                    }
                    catch (Exception)
                    {
                        // A name that refers to no range is passed over.
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref name, "name", false);
                    }
                }

                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", false);
            }
        }

        /// <summary>
        /// The range a name stands for on the sheet, as an item records it (e.g. "Go_Item_Fees");
        /// null when the name is gone.
        /// </summary>
        public static Range GetNamedRangeR1C1(this Worksheet sheet, string name) => RangeUtils.GetNamedRange(sheet, name);
    }
}
