using System;
using System.Collections;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Central.Model.Base;
using Workpapers.Next.Common;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Import.Utilities
{
    /// <summary>
    /// Writes a central model object into the named ranges of a template sheet. Each property goes
    /// to the name made of its path joined by underscores, e.g. "Total", "GrossRent_PriorYearValue"
    /// or "Address_Suburb"; an object with a name of its own also gets its single value there
    /// (a Money its amount, an Address its one-line text). A list fills its columns downwards from
    /// the first cell of each item property's name, e.g. "Balances_Detail", clearing what that name
    /// covered first. With an index, e.g. a fiscal month, every name ends in it: "Gross_9".
    /// Properties without a name on the sheet are skipped.
    /// </summary>
    public class ModelRepository
    {
        private readonly Worksheet _sheet;

        public ModelRepository(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public void WriteObject(object model)
        {
            WriteObject(model, null);
        }

        public void WriteObject(object model, int? index)
        {
            if (model == null)
            {
                return;
            }

            Log.Debug("Writing {ModelType} to {SheetName}", model.GetType().Name, _sheet.Name);
            WriteProperties(model, null, index, null);
        }

        private void WriteProperties(object model, string prefix, int? index, int? row)
        {
            foreach (var property in model.GetType().GetProperties())
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var path = prefix == null ? property.Name : prefix + "_" + property.Name;
                WriteValue(path, property.GetValue(model, null), index, row);
            }
        }

        /// <summary>
        /// Row is the item's position when the value belongs to a list item, and null otherwise.
        /// </summary>
        private void WriteValue(string path, object value, int? index, int? row)
        {
            if (value is IEnumerable items && !(value is string))
            {
                // Lists within list items have no rows of their own to go to.
                if (row == null)
                {
                    var i = 0;
                    foreach (var item in items)
                    {
                        WriteValue(path, item, index, i++);
                    }
                }

                return;
            }

            if (value != null && !IsSingleValue(value))
            {
                if (value is ISimpleOrComplexModel simple)
                {
                    WriteCell(path, ToNumberIfNumeric(simple.GetSimpleValue()), index, row);
                }
                else if (HasOwnText(value))
                {
                    WriteCell(path, value.ToString(), index, row);
                }

                WriteProperties(value, path, index, row);
                return;
            }

            WriteCell(path, value, index, row);
        }

        private void WriteCell(string path, object value, int? index, int? row)
        {
            var name = index == null ? path : path + "_" + index;
            var range = RangeUtils.GetNamedRange(_sheet, name);
            if (range == null)
            {
                return;
            }

            try
            {
                // The first item of a list clears what the column's name covered, so rows left
                // from a longer earlier list do not stay.
                if (row == 0)
                {
                    range.ClearContents();
                }

                var cellRow = range.Row + (row ?? 0);
                var cellColumn = range.Column;

                if (value is DateTime date)
                {
                    // DateTime.MinValue stands for "no date" and is written as an empty cell.
                    RangeUtils.UpdateRange(_sheet, cellRow, cellColumn, date == DateTime.MinValue ? null : (object)date, UpdateValueType.Date);
                }
                else
                {
                    RangeUtils.UpdateRange(_sheet, cellRow, cellColumn, ToCellValue(value), UpdateValueType.Value);
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref range, "range", false);
            }
        }

        private static bool IsSingleValue(object value)
        {
            var type = value.GetType();
            return type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is DateTime || value is Guid;
        }

        private static bool HasOwnText(object value)
        {
            return value.GetType().GetMethod("ToString", Type.EmptyTypes)?.DeclaringType != typeof(object);
        }

        private static object ToCellValue(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case decimal number:
                    return Convert.ToDouble(number);
                // Enums are written by name, since these sheets are read by people.
                case Enum enumValue:
                    return enumValue.ToString();
                case Guid guid:
                    return guid.ToString();
                case string text:
                    return ValueSanitiser.Sanitise(text);
                default:
                    return value;
            }
        }

        private static object ToNumberIfNumeric(string value)
        {
            return double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) ? (object)number : value;
        }
    }
}
