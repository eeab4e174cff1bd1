// Stands in for Excel's Font, Borders, Border and Validation objects
// (Microsoft.Office.Interop.Excel) over ClosedXML cell styles and data validations. Colours are
// Excel's BGR numbers (red + green*256 + blue*65536).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Maps Excel's late-bound values onto ClosedXML. Colours pass through ExcelColor. Font, border
    /// and validation settings are written cell by cell across the Range and are mostly read back
    /// from its top-left cell.
    /// </summary>
    internal static class ExcelColor
    {
        internal static XLColor FromBgr(object value)
        {
            // A System.Drawing.Color reaches Excel as its OLE colour, as COM interop converts it.
            var bgr = value is System.Drawing.Color color ? System.Drawing.ColorTranslator.ToOle(color) : Convert.ToInt32(value);
            return XLColor.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
        }

        internal static double ToBgr(XLColor color)
        {
            try
            {
                var c = color.Color;
                return c.R + c.G * 256 + c.B * 65536;
            }
            catch (Exception)
            {
                // A colour that ClosedXML cannot give as RGB reads as 0 (black), where Excel
                // reports the real colour.
                return 0;
            }
        }
    }

    public class Font
    {
        private readonly Range _range;

        internal Font(Range range)
        {
            _range = range;
        }

        /// <summary>
        /// Getters read only the top-left cell, so a range with mixed fonts gives that cell's
        /// value, where Excel gives null.
        /// </summary>
        private IXLFont First => _range.Cell(_range.R1, _range.C1).Style.Font;

        public object Bold
        {
            get => First.Bold;
            set => _range.ForEachStyleCell(c => c.Style.Font.Bold = Convert.ToBoolean(value));
        }

        public object Italic
        {
            get => First.Italic;
            set => _range.ForEachStyleCell(c => c.Style.Font.Italic = Convert.ToBoolean(value));
        }

        /// <summary>An XlUnderlineStyle number; true sets a single underline.</summary>
        public object Underline
        {
            get => (int)(First.Underline == XLFontUnderlineValues.None ? XlUnderlineStyle.xlUnderlineStyleNone
                : First.Underline == XLFontUnderlineValues.Double ? XlUnderlineStyle.xlUnderlineStyleDouble : XlUnderlineStyle.xlUnderlineStyleSingle);
            set
            {
                XLFontUnderlineValues style;
                if (value is bool b)
                {
                    style = b ? XLFontUnderlineValues.Single : XLFontUnderlineValues.None;
                }
                else
                {
                    var n = Convert.ToInt32(value);
                    style = n == (int)XlUnderlineStyle.xlUnderlineStyleNone ? XLFontUnderlineValues.None
                        : n == (int)XlUnderlineStyle.xlUnderlineStyleDouble ? XLFontUnderlineValues.Double : XLFontUnderlineValues.Single;
                }

                _range.ForEachStyleCell(c => c.Style.Font.Underline = style);
            }
        }

        public object Color
        {
            get => ExcelColor.ToBgr(First.FontColor);
            set => _range.ForEachStyleCell(c => c.Style.Font.FontColor = ExcelColor.FromBgr(value));
        }

        public object Name
        {
            get => First.FontName;
            set => _range.ForEachStyleCell(c => c.Style.Font.FontName = value.ToString());
        }

        public object Size
        {
            get => First.FontSize;
            set => _range.ForEachStyleCell(c => c.Style.Font.FontSize = Convert.ToDouble(value));
        }
    }

    public class Borders
    {
        private readonly Range _range;

        internal Borders(Range range)
        {
            _range = range;
        }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Border this[XlBordersIndex Index] => new Border(_range, Index);
    }

    /// <summary>One edge (or the inside lines) of a range: a line style and weight, which ClosedXML keeps as one border style.</summary>
    public class Border
    {
        private readonly Range _range;
        private readonly XlBordersIndex _index;

        internal Border(Range range, XlBordersIndex index)
        {
            _range = range;
            _index = index;
        }

        public object LineStyle
        {
            get
            {
                var style = Get();
                switch (style)
                {
                    case XLBorderStyleValues.None: return (int)XlLineStyle.xlLineStyleNone;
                    case XLBorderStyleValues.Dashed: return (int)XlLineStyle.xlDash;
                    case XLBorderStyleValues.Dotted: return (int)XlLineStyle.xlDot;
                    case XLBorderStyleValues.Double: return (int)XlLineStyle.xlDouble;
                    default: return (int)XlLineStyle.xlContinuous;
                }
            }
            set
            {
                var line = (XlLineStyle)Convert.ToInt32(value);
                var current = Get();
                XLBorderStyleValues style;
                switch (line)
                {
                    case XlLineStyle.xlLineStyleNone: style = XLBorderStyleValues.None; break;
                    case XlLineStyle.xlDash: style = XLBorderStyleValues.Dashed; break;
                    case XlLineStyle.xlDot: style = XLBorderStyleValues.Dotted; break;
                    case XlLineStyle.xlDouble: style = XLBorderStyleValues.Double; break;
                    default:
                        style = current == XLBorderStyleValues.Medium || current == XLBorderStyleValues.Thick || current == XLBorderStyleValues.Hair ? current : XLBorderStyleValues.Thin;
                        break;
                }

                Set(style, null);
            }
        }

        public object Weight
        {
            get
            {
                switch (Get())
                {
                    case XLBorderStyleValues.Hair: return (int)XlBorderWeight.xlHairline;
                    case XLBorderStyleValues.Medium: return (int)XlBorderWeight.xlMedium;
                    case XLBorderStyleValues.Thick: return (int)XlBorderWeight.xlThick;
                    default: return (int)XlBorderWeight.xlThin;
                }
            }
            set
            {
                // Setting Weight replaces the whole style, so a dashed, dotted or double line
                // turns solid. Setting LineStyle to one of those drops a Medium, Thick or Hair
                // weight. Excel keeps line style and weight apart.
                var weight = (XlBorderWeight)Convert.ToInt32(value);
                Set(weight == XlBorderWeight.xlHairline ? XLBorderStyleValues.Hair
                    : weight == XlBorderWeight.xlMedium ? XLBorderStyleValues.Medium
                    : weight == XlBorderWeight.xlThick ? XLBorderStyleValues.Thick : XLBorderStyleValues.Thin, null);
            }
        }

        public object Color
        {
            // Color can only be set here; Excel's Border.Color can also be read.
            set => Set(null, ExcelColor.FromBgr(value));
        }

        private XLBorderStyleValues Get()
        {
            var border = _range.Cell(_index == XlBordersIndex.xlEdgeBottom ? _range.R2 : _range.R1, _index == XlBordersIndex.xlEdgeRight ? _range.C2 : _range.C1).Style.Border;
            switch (_index)
            {
                case XlBordersIndex.xlEdgeLeft: return border.LeftBorder;
                case XlBordersIndex.xlEdgeRight: return border.RightBorder;
                case XlBordersIndex.xlEdgeTop: return border.TopBorder;
                case XlBordersIndex.xlInsideVertical: return border.RightBorder;
                default: return border.BottomBorder;
            }
        }

        private void Set(XLBorderStyleValues? style, XLColor color)
        {
            var r = _range;
            void Edge(int row, int column, Action<IXLBorder> apply) => apply(r.Cell(row, column).Style.Border);
            // On whole columns, rows stop at the last used row, and on whole rows, columns stop at
            // the last used column. Cells past those get no border, unlike Excel, which formats
            // the full columns or rows.
            for (var row = r.R1; row <= (r.IsEntireColumns ? Math.Min(r.R2, Math.Max(r.R1, r.LastUsedRow())) : r.R2); row++)
            {
                for (var column = r.C1; column <= (r.IsEntireRows ? Math.Min(r.C2, Math.Max(r.C1, r.LastUsedColumn())) : r.C2); column++)
                {
                    switch (_index)
                    {
                        case XlBordersIndex.xlEdgeLeft when column == r.C1:
                            Edge(row, column, b => { if (style.HasValue) b.LeftBorder = style.Value; if (color != null) b.LeftBorderColor = color; });
                            break;
                        case XlBordersIndex.xlEdgeRight when column == r.C2:
                            Edge(row, column, b => { if (style.HasValue) b.RightBorder = style.Value; if (color != null) b.RightBorderColor = color; });
                            break;
                        case XlBordersIndex.xlEdgeTop when row == r.R1:
                            Edge(row, column, b => { if (style.HasValue) b.TopBorder = style.Value; if (color != null) b.TopBorderColor = color; });
                            break;
                        case XlBordersIndex.xlEdgeBottom when row == r.R2:
                            Edge(row, column, b => { if (style.HasValue) b.BottomBorder = style.Value; if (color != null) b.BottomBorderColor = color; });
                            break;
                        case XlBordersIndex.xlInsideHorizontal when row < r.R2:
                            Edge(row, column, b => { if (style.HasValue) b.BottomBorder = style.Value; if (color != null) b.BottomBorderColor = color; });
                            break;
                        case XlBordersIndex.xlInsideVertical when column < r.C2:
                            Edge(row, column, b => { if (style.HasValue) b.RightBorder = style.Value; if (color != null) b.RightBorderColor = color; });
                            break;
                    }
                }
            }
        }
    }

    /// <summary>The data validation of a range (read from its top-left cell), over ClosedXML's data validations.</summary>
    public class Validation
    {
        private readonly Range _range;

        internal Validation(Range range)
        {
            _range = range;
        }

        private IXLDataValidation Existing =>
            _range.Xl.DataValidations.FirstOrDefault(v => v.Ranges.Any(r => r.Contains(_range.Cell(_range.R1, _range.C1))));

        /// <summary>Adds a validation; a list's Formula1 is "a,b,c" or "=reference" as in Excel.</summary>
        public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            if (Existing != null || _range.Xl.IsProtected)
            {
                throw new COMException("Application-defined or object-defined error");
            }

            var validation = _range.XlRange.CreateDataValidation();
            var formula = Formula1?.ToString() ?? "";
            switch (Type)
            {
                case XlDVType.xlValidateList:
                    validation.List(formula.StartsWith("=") ? formula.Substring(1) : "\"" + formula + "\"", true);
                    break;
                case XlDVType.xlValidateCustom:
                    validation.Custom(formula.TrimStart('='));
                    break;
                default:
                    validation.AllowedValues = XLAllowedValues.AnyValue;
                    break;
            }

            // Only a boxed XlDVAlertStyle sets the error style; a plain number, which Excel
            // accepts, is ignored, as are Operator and Formula2.
            if (AlertStyle is XlDVAlertStyle alert)
            {
                validation.ErrorStyle = alert == XlDVAlertStyle.xlValidAlertWarning ? XLErrorStyle.Warning
                    : alert == XlDVAlertStyle.xlValidAlertInformation ? XLErrorStyle.Information : XLErrorStyle.Stop;
            }
        }

        public void Delete()
        {
            foreach (var validation in _range.Xl.DataValidations.ToList())
            {
                foreach (var range in validation.Ranges.ToList())
                {
                    var a = range.RangeAddress;
                    if (a.FirstAddress.RowNumber <= _range.R2 && a.LastAddress.RowNumber >= _range.R1
                        && a.FirstAddress.ColumnNumber <= _range.C2 && a.LastAddress.ColumnNumber >= _range.C1)
                    {
                        // This removes each overlapping validation area whole, so cells outside
                        // this range lose it too, where Excel clears only the cells of the range.
                        validation.RemoveRange(range);
                    }
                }
            }
        }

        public bool IgnoreBlank
        {
            get => Existing?.IgnoreBlanks ?? true;
            set => (Existing ?? throw new COMException("Application-defined or object-defined error")).IgnoreBlanks = value;
        }

        public bool InCellDropdown
        {
            get => Existing?.InCellDropdown ?? true;
            set => (Existing ?? throw new COMException("Application-defined or object-defined error")).InCellDropdown = value;
        }

        public bool ShowError
        {
            get => Existing?.ShowErrorMessage ?? true;
            set => (Existing ?? throw new COMException("Application-defined or object-defined error")).ShowErrorMessage = value;
        }
    }
}
