/*
 * Maps Excel worksheet rows and cached named-range values onto .NET objects and types. ReadAll
 * treats row 1 as headers, walks the data rows, and skips any row whose id cell is empty. Each
 * kept row goes to ReadRow, which matches the public properties of T to columns by name. Each cell
 * value then passes through ConvertValue. RangeValueCollectionCache keeps name/value pairs for one
 * sheet or workbook and converts them with the same routine. Every cell or range object taken from
 * Excel is passed to ComHelper.ReleaseCom once it has been read.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Workpapers.Next.Model;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Pairs a column name with an integer; ReadRow looks up entries of this kind by property name,
    /// and ToString prints e.g. "(3) Amount".
    /// </summary>
    public class ColumnInfo
    {
        public string Name;
        public int Value;

        public override string ToString()
        {
            return string.Format("({0}) {1}", Value, Name);
        }
    }

    public class RangeValueCollectionCache
    {
        /// <summary>
        /// Protected so instances come only from the two factories, each of which sets just one of
        /// SheetName or WorkbookName and leaves the other null.
        /// </summary>
        protected RangeValueCollectionCache()
        {

        }
        public string SheetName { get; private set; }
        public string WorkbookName { get; private set; }
        private List<KeyValuePair<string, object>> RangeValues { get; set; }

        public static RangeValueCollectionCache CreateSheetRangeValueCollection(string sheetName, List<KeyValuePair<string, object>> rangeValues)
        {
            return new RangeValueCollectionCache()
            {
                SheetName = sheetName,
                RangeValues = rangeValues
            };
        }
        public static RangeValueCollectionCache CreateWorkbookRangeValueCollection(string workbookName, List<KeyValuePair<string, object>> rangeValues)
        {
            return new RangeValueCollectionCache()
            {
                WorkbookName = workbookName,
                RangeValues = rangeValues
            };
        }

        public T GetValue<T>(string rangeName)
        {
            rangeName = RangeUtils.CleanseSheetLevelNamedRange(rangeName);
            // A name with no match yields a default pair whose Value is null, so ConvertValue
            // returns null and the cast succeeds only for reference or nullable T.
            var value = RangeValues.FirstOrDefault(p => p.Key == rangeName).Value;
            return (T) ReflectionUtils.ConvertValue(value, typeof (T));

        }
    }
    public static class ReflectionUtils
    {
        public static string GetCaller()
        {
            try
            {
                // Skipping two frames drops GetCaller and its direct caller, so frame 0 is the
                // method that called the caller.
                var stackTrace = new System.Diagnostics.StackTrace(2);
                var methodBase = stackTrace.GetFrame(0).GetMethod();
                var cname = methodBase.DeclaringType.Name;
                var mname = methodBase.Name;

                return cname + "." + mname;
            }
            catch
            {
                // Any failure, such as a missing frame or a null DeclaringType, gives this fixed
                // text instead of an exception.
                return "Failed to determine caller";
            }
        }

        public static object ConvertValue(this object value, Type conversionType, DataType type)
        {
            if (value == null)
            {
                return null;
            }

            if (conversionType == null)
            {
                return null;
            }

            // Nullable targets convert to their underlying type, so int? is handled as int.
            Type t = (Nullable.GetUnderlyingType(conversionType)) ?? conversionType;

            switch (type)
            {
                // Date yields a string rather than a DateTime: OLE date 2.0 becomes 1 January 1900
                // and is returned as "1/01/1900".
                case DataType.Date:
                    if (value is double)
                    {
                        var v = (double)value;
                        var dt = DateTime.FromOADate(v);
                        return dt.ToString("d/MM/yyyy");
                    }

                    return DateTime.Parse(value.ToString()).ToString("d/MM/yyyy");
                case DataType.DateTime:
                    if (value is double)
                    {
                        var v = (double)value;
                        return DateTime.FromOADate(v);
                    }

                    return DateTime.Parse(value.ToString());
                default:
                    if (t.IsEnum)
                    {
                        // Enum names match case-insensitively here, unlike the other ConvertValue
                        // overload, which expects a number.
                        return Enum.Parse(t, value.ToString(), true);
                    }

                    return Convert.ChangeType(value, t);
            }
        }


        public static IEnumerable<T> ReadAll<T>(this Worksheet sheet, string idColumnName = "Id") where T : new()
        {
            var list = new List<T>();
            Range used = null;

            try
            {
                var columns = RangeUtils.GetColumnInfo(sheet);
                int lastRow = 0;
                try
                {
                    used = sheet.UsedRange;
                    // Last row is the used range's first row plus its row count minus one; a range
                    // starting at row 3 with 5 rows ends at 7.
                    lastRow = used.Row + used.Rows.Count - 1;
                }
                catch
                {
                    return list;
                }

                // Row 1 is treated as the header, so a sheet with no rows past it returns an empty
                // list.
                if (lastRow >= 2)
                {
                    for (int rowIndex = 2; rowIndex <= lastRow; rowIndex++)
                    {
                        var cellRange = (Range)sheet.Cells[rowIndex, RangeUtils.GetColumnInt(columns, idColumnName)];
                        if (cellRange.Value2 == null)
                        {
                            ComHelper.ReleaseCom(ref cellRange, "firstCell");
                            continue;
                        }

                        ComHelper.ReleaseCom(ref cellRange, "firstCell");
                        var item = ReadRow<T>(sheet, rowIndex, columns);
                        list.Add(item);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref used, "used");

            }

            return list;
        }

        /// <summary>
        /// Properties with no matching column keep the value new T() gives them; any read or
        /// conversion failure is rethrown with the property, row and sheet named.
        /// </summary>
        public static T ReadRow<T>(Worksheet sheet, int row, List<ColumnInfo> columns) where T : new()
        {
            var type = typeof(T);
            var newItem = new T();

            foreach (var prop in type.GetProperties())
            {
                var col = RangeUtils.GetColumnInt(columns, prop.Name);

                if (col != null)
                {
                    Range cell = null;
                    try
                    {
                        cell = (Range)sheet.Cells[row, col];
                        var convertedValue = ConvertValue(cell.Value2, prop.PropertyType);
                        prop.SetValue(newItem, convertedValue);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to read " + prop.Name + " value on Row " + row + " from " + sheet.Name + " worksheet, " + ex.Message, ex);
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref cell, "cell");
                    }
                }
            }

            return newItem;
        }


        public static object ConvertValue(object value, Type conversionType)
        {
            if (value == null)
                return null;

            if (conversionType == null)
                return null;

            var t = Nullable.GetUnderlyingType(conversionType) ?? conversionType;
            if (t.IsEnum)
                return Enum.ToObject(t, int.Parse(value.ToString()));

            if (t == typeof(DateTime) && value is double)
            {
                try
                {
                    return DateTime.FromOADate((double)value);
                }
                catch
                {
                    // FromOADate throws for values outside its range; these map to
                    // DateTime.MinValue instead of failing the row.
                    return DateTime.MinValue;
                }
            }

            return Convert.ChangeType(value, t);
        }

        public static T ToEnum<T>(string value, T defaultValue) where T : struct
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            // Spaces are removed before a case-insensitive parse, so "not started" can match a
            // member named NotStarted; empty or unparsable input gives defaultValue.
            value = value.Replace(" ", "");

            T result;

            return !Enum.TryParse(value, true, out result)
                ? defaultValue
                : result;
        }
    }
}
