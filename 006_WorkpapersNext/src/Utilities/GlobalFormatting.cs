/*
 * Describes how a report cell should look: CellFormat starts from defaults, picks a number format
 * from the rounding argument, then applies a style method chosen by name through reflection.
 * GlobalFormatting supplies the highlight colour used by the top-level and note headers, derived
 * from the workbook's product type on first use.
 */
using System.Drawing;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities
{
    public class CellFormat
    {
        public string FontName { get; set; }
        public string FontSize { get; set; }
        public bool FontBold { get; set; }
        public Color FontColor { get; set; }
        public decimal Indent { get; set; }
        public string TextFormat { get; set; }
        public bool? WrapText { get; set; }
        public bool ApplyBorders { get; set; }
        public string NumberFormat { get; set; }

        /// <summary>
        /// type must match a public method name exactly, such as "Total_2_Value"; an unknown name
        /// leaves the defaults in place.
        /// </summary>
        public CellFormat(string type, int rounding)
        {
            FontName = "Calibri";
            FontSize = "11";
            FontBold = false;
            FontColor = Color.Black;
            Indent = 0;
            TextFormat = "@";
            WrapText = null;

            // Three sections: positive; negative in red within parentheses; zero shown as a dash.
            // With -3 the trailing comma divides by 1,000, so 1,234,567 shows as 1,235; 0 shows
            // whole numbers, and any other rounding shows two decimals.
            switch (rounding)
            {
                case -3:
                    NumberFormat = "#,##0,;[red] (#,##0,); \"-\"";
                    break;
                case 0:
                    NumberFormat = "#,##0;[red] (#,##0); \"-\"";
                    break;
                default:
                    NumberFormat = "#,##0.00;[red] (#,##0.00); \"-\"";
                    break;
            }

            // The switch must run before this call because the *_Value methods copy NumberFormat
            // into TextFormat.
            try
            {
                var t = GetType().GetMethod(type);
                if (t != null)
                {
                    // Invoked with no arguments; any exception from the lookup or the style method
                    // is swallowed, keeping whatever properties were already set.
                    t.Invoke(this, null);
                }
            }
            catch
            {
                // Do nothing - for backwards compatibility this can keep going as if nothing happened
            }
        }

        public void Header_1_Name()
        {
            FontSize = "14";
            FontBold = true;
            FontColor = GlobalFormatting.HighlightColor;
        }

        public void Total_1_Name()
        {
            FontSize = "12";
            FontBold = true;
        }

        /// <summary>
        /// Value styles replace the "@" text format with the rounding-based number format and turn
        /// borders on; the Total values for levels 2 to 5 do the same.
        /// </summary>
        public void Total_1_Value()
        {
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

        public void Header_2_Name()
        {
            FontSize = "12";
            FontBold = true;
        }

        public void Total_2_Name()
        {
            FontSize = "12";
            FontBold = true;
        }

        public void Total_2_Value()
        {
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

        /// <summary>
        /// Levels 3 to 5 indent by 1 to 3 for headers, totals and lines alike; names at levels 1
        /// and 2 are not indented.
        /// </summary>
        public void Header_3_Name()
        {
            FontBold = true;
            Indent = 1;
        }

        public void Total_3_Name()
        {
            FontBold = true;
            Indent = 1;
        }

        public void Total_3_Value()
        {
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

        public void Header_4_Name()
        {
            FontBold = true;
            Indent = 2;
        }

        public void Total_4_Name()
        {
            FontBold = true;
            Indent = 2;
        }

        public void Total_4_Value()
        {
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

        public void Header_5_Name()
        {
            FontBold = true;
            Indent = 3;
        }

        public void Total_5_Name()
        {
            FontBold = true;
            Indent = 3;
        }

        public void Total_5_Value()
        {
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

        public void Line_2_Name()
        {
        }

        public void Line_2_Value()
        {
            TextFormat = NumberFormat;
        }

        public void Line_3_Name()
        {
            Indent = 1;
        }

        public void Line_3_Value()
        {
            TextFormat = NumberFormat;
        }

        public void Line_4_Name()
        {
            Indent = 2;
        }

        public void Line_4_Value()
        {
            TextFormat = NumberFormat;
        }

        public void Line_5_Name()
        {
            Indent = 3;
        }

        public void Line_5_Value()
        {
            TextFormat = NumberFormat;
        }

        public void NoteHeader_Name()
        {
            FontSize = "14";
            FontBold = true;
            FontColor = GlobalFormatting.HighlightColor;
        }

        public void PolicyHeader_Name()
        {
            FontSize = "11";
            FontBold = true;
        }

        /// <summary>
        /// Only note text sets WrapText; every other style leaves it null.
        /// </summary>
        public void NoteText_Name()
        {
            WrapText = true;
        }

        public void NoteTotal_Name()
        {
            FontSize = "12";
            FontBold = true;
        }

        /// <summary>
        /// Unlike the Total_N_Value styles, this also sets font size 12.
        /// </summary>
        public void NoteTotal_Value()
        {
            FontSize = "12";
            FontBold = true;
            TextFormat = NumberFormat;
            ApplyBorders = true;
        }

    }

    public static class GlobalFormatting
    {
        private static Color _highlightColor;

        /// <summary>
        /// Computed lazily: a default, empty Color means not yet set, so the first read calls
        /// SetHighlightColor and later reads return the cached value.
        /// </summary>
        public static Color HighlightColor
        {
            get
            {
                if (_highlightColor != new Color()) return _highlightColor;
                SetHighlightColor();
                return _highlightColor;
            }

        }

        /// <summary>
        /// Public so the colour can be recomputed, since the getter does not refresh it once set.
        /// ConnectedSmsf gets its own colour; every other product type gets the same RGB value as
        /// ItemBorderColor.
        /// </summary>
        public static void SetHighlightColor()
        {
            if (AppState.WorkbookConfig.ApplicationType.ProductType == ProductType.ConnectedSmsf)
            {
                _highlightColor = Color.FromArgb(249, 199, 5);
            }
            else
            {
                _highlightColor = Color.FromArgb(39, 170, 255);
            }
        }

        public static Color ItemBorderColor = Color.FromArgb(39, 170, 255);
    }
}
