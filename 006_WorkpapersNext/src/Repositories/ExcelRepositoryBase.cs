/*
 * Maps rows of an Excel worksheet to objects of T and back by reflection, matching each public
 * property to a column by name. Reading covers row 2 through the last used row, and Create appends
 * one record just below the used range. Per-property attributes steer conversion: DataType picks
 * how values are converted or written, and RepositoryMode can make a property read-only, write
 * only over non-formula cells, or write only when changed. COM ranges are released in finally
 * blocks, and Dispose releases the object the repository looked up itself rather than the one it
 * was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Repositories
{
    public abstract class ExcelRepositoryBase<T> : IDisposable where T : new()
    {
        // BEWARE: do not release as Range. Workbook is of type Workbook not range.
        protected internal Workbook Workbook;
        /// <summary>
        /// When Sheet is null, ReadAll returns null rather than an empty list and Create writes
        /// nothing.
        /// </summary>
        protected Worksheet Sheet;
        
        /// <summary>
        /// Records which constructor ran so Dispose releases only the object this instance fetched:
        /// the parent Workbook when given a sheet, the Sheet when given a workbook.
        /// </summary>
        private readonly bool _instantiatedWithSheet;
        /// <summary>
        /// Null becomes an empty string; when it resolves to no column, ReadAll skips the
        /// empty-cell check and reads every row up to the used range's end.
        /// </summary>
        private readonly string _notNullColumn;

        protected ExcelRepositoryBase(Worksheet sheet, string notNullColumn = null)
        {
            Sheet = sheet;
            // The 'as' cast leaves Workbook null if the parent is not a Workbook.
            Workbook = sheet.Parent as Workbook;
            _instantiatedWithSheet = true;
            _notNullColumn = notNullColumn ?? string.Empty;
        }

        protected ExcelRepositoryBase(Workbook workbook, string defaultSheetName, string notNullColumn = null)
        {
            Workbook = workbook;
            Sheet = SheetUtils.GetSheetFromName(workbook, defaultSheetName);
            _instantiatedWithSheet = false;
            _notNullColumn = notNullColumn ?? string.Empty;
        }
        
        public Worksheet GetWorksheet()
        {
            return Sheet;
        }
        
        public Workbook GetWorkbook()
        {
            return Workbook;
        }
        
        public virtual IEnumerable<T> ReadAll(bool disposeOnceDone = false)
        {
            if (Sheet == null)
            {
                return null;
            }

            List<T> items = new List<T>();

            var columns = Sheet.GetColumnInfo();

            Range usedRange = null;
            Range notNullRange = null;
            try
            {
                usedRange = Sheet.UsedRange;
                var notNullColumnInt = columns.GetColumnInt(_notNullColumn);
                // Absolute last used row: a used range starting at row 3 with 10 rows ends at 3 +
                // 10 - 1 = 12. Below 2 means there is no row after row 1, so an empty list is
                // returned.
                var endRow = usedRange.Row + usedRange.Rows.Count - 1;
                if (endRow < 2)
                {
                    return items;
                }

                // Row 1 is never read as data; only rows 2 through endRow are.
                for (int i = 2; i <= endRow; i++)
                {
                    if (notNullColumnInt.HasValue) // added because when sheets have formulas below the area of table, we were getting LOTS of rows on reading
                    {
                        notNullRange = Sheet.Cells[i, notNullColumnInt] as Range;

                        if (string.IsNullOrEmpty(notNullRange?.Value?.ToString()))
                        {
                            // The cell is released on both the skip path and the read path, so
                            // each iteration holds at most one notNullRange reference. The release
                            // in finally covers an exception thrown mid-check.
                            ComHelper.ReleaseCom(ref notNullRange, "notNullRange", true);
                            continue;
                        }
                        
                        ComHelper.ReleaseCom(ref notNullRange, "notNullRange", true);
                    }
                    
                    T item = ReadObjectProperties(columns, i);
                    items.Add(item);
                }

                return items;
            }
            finally
            {
                ComHelper.ReleaseCom(ref notNullRange, "notNullRange", true);
                ComHelper.ReleaseCom(ref usedRange, "used", true);
                // Dispose runs even when reading throws, so a repository made for a single call
                // needs no separate cleanup.
                if (disposeOnceDone)
                {
                    Dispose();
                }
            }
        }

        public virtual void Create(T record, bool disposeOnceDone = false)
        {
            if (Sheet == null)
            {
                return;
            }

            Range usedRange = null;
            try
            {
                Log.Debug("Appending record to {Sheet} sheet.", Sheet.Name);
                // Pause returns a disposable, so the UI resumes when the using block ends,
                // including on an exception.
                using (new ExcelUiPauser().Pause())
                {
                    usedRange = Sheet.UsedRange;
                    var columns = Sheet.GetColumnInfo();

                    // Row just past the used range: a used range at row 1 with 5 rows gives row 6.
                    WriteObjectProperties(record, columns, usedRange.Row + usedRange.Rows.Count);
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref usedRange, "usedRange", true);
                if (disposeOnceDone)
                {
                    Dispose();
                }
            }
        }

        protected virtual T ReadObjectProperties(List<ColumnInfo> columns, int rowNumber)
        {
            Type type = typeof(T);
            // Public properties with setters are filled; each is matched to a column by its name,
            // and unmatched ones keep the value new T() gave them.
            PropertyInfo[] properties = type.GetProperties();

            T item = new T();

            foreach (var property in properties)
            {
                if (!property.CanWrite)
                {
                    continue;
                }

                var columnInt = columns.GetColumnInt(property.Name);
                if (columnInt == null)
                {
                    continue;
                }

                Range cell = null;
                try
                {
                    cell = (Microsoft.Office.Interop.Excel.Range)Sheet.Cells[rowNumber, columnInt];
                    // Value2 is converted to the property's type, guided by its PropertyDataType
                    // attribute when present.
                    var value = ((object)cell.Value2).ConvertValue(property.PropertyType, property.GetDataType());
                    property.SetValue(item, value, null);
                }
                catch
                {
                    // A failed read or conversion sets this property to null instead of stopping
                    // the row.
                    property.SetValue(item, null, null);
                }
                finally
                {
                    ComHelper.ReleaseCom(ref cell, "cell", true);
                }
            }

            return item;
        }

        protected virtual void WriteObjectProperties(T record, List<ColumnInfo> columns, int rowNumber)
        {
            Type type = typeof(T);
            PropertyInfo[] properties = type.GetProperties();

            foreach (var property in properties)
            {
                // ReadOnly properties are never written; WriteIfNoFormula and WriteIfChanged are
                // checked further down.
                var mode = property.GetRepositoryMode();
                if (mode == RepositoryMode.ReadOnly)
                {
                    continue;
                }

                var columnInt = columns.GetColumnInt(property.Name);
                if (columnInt == null)
                {
                    continue;
                }

                Range cell = null;
                // Sheet.Cells is fetched once per property and released with the cell in finally,
                // which also runs on each continue below.
                var cells = Sheet.Cells;
                try
                {
                    cell = (Microsoft.Office.Interop.Excel.Range)cells[rowNumber, columnInt];

                    if (cell == null)
                    {
                        continue;
                    }

                    if (mode == RepositoryMode.WriteIfNoFormula && cell != null) // doing the cell != null just to silence an annoying warning from ReSharper
                    {
                        var existingFormulaCheck = cell.Formula;
                        // A formula is recognised by a leading '='; such a cell keeps its formula
                        // and this property is not written.
                        if (existingFormulaCheck != null && existingFormulaCheck.ToString().StartsWith("="))
                        {
                            continue;
                        }
                    }

                    var propertyValue = property.GetValue(record);
                    if (propertyValue == null)
                    {
                        // A null property value clears the cell, erasing what was there.
                        cell.Value2 = null;
                        continue;
                    }

                    var pt = property.GetDataType();
                    if (property.PropertyType.IsEnum)
                    {
                        // Enums are written by name, so a member named Active becomes the text
                        // "Active" before Sanitise.
                        cell.Value2 = propertyValue.ToString().Sanitise();
                    }
                    else if (pt == DataType.Date || pt == DataType.DateTime)
                    {
                        try
                        {
                            var valueDateTime = DateTime.Parse(property.GetValue(record).ToString());
                            // DateTime.MinValue, the default of an unset DateTime, becomes an
                            // empty cell; text that fails to parse also clears the cell through
                            // the catch.
                            if (valueDateTime == DateTime.MinValue)
                            {
                                cell.Value2 = null;
                            }
                            else
                            {
                                cell.Value = valueDateTime;
                            }
                        }
                        catch
                        {
                            cell.Value2 = null;
                        }
                    }
                    else if (pt == DataType.ForceText)
                    {
                        // A leading apostrophe makes Excel keep the value as text, so an account
                        // number "0012" keeps its zeros instead of becoming 12.
                        cell.Value2 = "'" + propertyValue;
                    }
                    else
                    {
                        if (mode == RepositoryMode.WriteIfChanged)
                        {
                            // Compares text forms and skips equal ones: a cell holding 5 and a
                            // value of 5 both give "5". This check applies only on this branch,
                            // not to enums, dates or forced text.
                            if (cell.Value2?.ToString() == propertyValue?.ToString())
                            {
                                continue;
                            }
                        }

                        // Guids are turned into text before writing; other values pass through
                        // Sanitise as they are.
                        cell.Value2 = (propertyValue is System.Guid ? propertyValue.ToString() : propertyValue).Sanitise();
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref cell, "cell", true);
                    if (cells != null)
                    {
                        ComHelper.ReleaseCom(ref cells, "sheetCells", true);
                    }
                }
            }
        }

        // BEWARE: do not release as Range. Workbook is of type Workbook not range.
        public void Dispose()
        {
            // The caller's own object is left alone: only the Sheet from a workbook lookup, or the
            // parent Workbook taken from a given sheet, is released.
            if (!_instantiatedWithSheet && Sheet != null)
            {
                ComHelper.ReleaseCom(ref Sheet, "Sheet", true);
                Sheet = null;
            }

            if (_instantiatedWithSheet && Workbook != null)
            {
                ComHelper.ReleaseCom(ref Workbook, "Workbook", true);
                Workbook = null;
            }
        }
    }
}
