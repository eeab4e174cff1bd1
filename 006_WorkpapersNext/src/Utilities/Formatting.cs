/*
 * Applies named cell styles to workpaper rows in Excel and parses format codes such as "Total_3".
 * Formatting holds one CellFormat per style code plus a _Name or _Value suffix.
 * FormatWorkpaperSheet walks the used rows, and FormatWorkpaperRow reads each row's Formatting
 * column and caps the level at DefinedLevels. It then calls ApplyCellFormat, which finds the style
 * by reflecting on its own property names and sets font, indent, wrap, number format and optional
 * borders. FormatRow separately splits a code into type and level, classifies it as header,
 * content or total, and produces the level-capped code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using System.Drawing;
using Workpapers.Next.Common;
using Color = System.Drawing.Color;
using System.Reflection;

namespace Workpapers.Next.Utilities
{
    public class Formatting
    {
        public const int DefinedLevels = 5;

        /// <summary>
        /// When true, ApplyCellFormat skips borders even for formats that ask for them.
        /// </summary>
        private bool bypassBorders;

        /// <summary>
        /// Delimiter between a code's type and level, for example "Total" and "3" in "Total_3".
        /// </summary>
        public string[] seperator;

        /// <summary>
        /// ApplyCellFormat looks each property up by the string FormatWorkpaperRow builds, so
        /// renaming one stops that style from being applied without any error. There is no Line_1
        /// or Header_*_Value property, so cells asking for those are left unformatted.
        /// </summary>
        public CellFormat Header_1_Name { get; set; }
        public CellFormat Total_1_Name { get; set; }
        public CellFormat Total_1_Value { get; set; }
        public CellFormat Header_2_Name { get; set; }
        public CellFormat Total_2_Name { get; set; }
        public CellFormat Total_2_Value { get; set; }
        public CellFormat Header_3_Name { get; set; }
        public CellFormat Total_3_Name { get; set; }
        public CellFormat Total_3_Value { get; set; }
        public CellFormat Header_4_Name { get; set; }
        public CellFormat Total_4_Name { get; set; }
        public CellFormat Total_4_Value { get; set; }
        public CellFormat Header_5_Name { get; set; }
        public CellFormat Total_5_Name { get; set; }
        public CellFormat Total_5_Value { get; set; }
        public CellFormat Line_2_Name { get; set; }
        public CellFormat Line_2_Value { get; set; }
        public CellFormat Line_3_Name { get; set; }
        public CellFormat Line_3_Value { get; set; }
        public CellFormat Line_4_Name { get; set; }
        public CellFormat Line_4_Value { get; set; }
        public CellFormat Line_5_Name { get; set; }
        public CellFormat Line_5_Value { get; set; }
        public CellFormat NoteHeader_Name { get; set; }
        public CellFormat PolicyHeader_Name { get; set; }
        public CellFormat NoteText_Name { get; set; }
        public CellFormat NoteTotal_Name { get; set; }
        public CellFormat NoteTotal_Value { get; set; }

        public Formatting(int rounding = 0, bool disableBorderSet = false)
        {
            // Sets the shared highlight colour that ApplyCellFormat later uses for top and bottom
            // borders.
            GlobalFormatting.SetHighlightColor();
            // Each format is built from a key equal to its property name and the same rounding
            // value.
            Header_1_Name = new CellFormat("Header_1_Name", rounding);
            Total_1_Name = new CellFormat("Total_1_Name", rounding);
            Total_1_Value = new CellFormat("Total_1_Value", rounding);
            Header_2_Name = new CellFormat("Header_2_Name", rounding);
            Total_2_Name = new CellFormat("Total_2_Name", rounding);
            Total_2_Value = new CellFormat("Total_2_Value", rounding);
            Header_3_Name = new CellFormat("Header_3_Name", rounding);
            Total_3_Name = new CellFormat("Total_3_Name", rounding);
            Total_3_Value = new CellFormat("Total_3_Value", rounding);
            Header_4_Name = new CellFormat("Header_4_Name", rounding);
            Total_4_Name = new CellFormat("Total_4_Name", rounding);
            Total_4_Value = new CellFormat("Total_4_Value", rounding);
            Header_5_Name = new CellFormat("Header_5_Name", rounding);
            Total_5_Name = new CellFormat("Total_5_Name", rounding);
            Total_5_Value = new CellFormat("Total_5_Value", rounding);
            Line_2_Name = new CellFormat("Line_2_Name", rounding);
            Line_2_Value = new CellFormat("Line_2_Value", rounding);
            Line_3_Name = new CellFormat("Line_3_Name", rounding);
            Line_3_Value = new CellFormat("Line_3_Value", rounding);
            Line_4_Name = new CellFormat("Line_4_Name", rounding);
            Line_4_Value = new CellFormat("Line_4_Value", rounding);
            Line_5_Name = new CellFormat("Line_5_Name", rounding);
            Line_5_Value = new CellFormat("Line_5_Value", rounding);
            NoteHeader_Name = new CellFormat("NoteHeader_Name", rounding);

            PolicyHeader_Name = new CellFormat("PolicyHeader_Name", rounding);
            NoteText_Name = new CellFormat("NoteText_Name", rounding);
            NoteTotal_Name = new CellFormat("NoteTotal_Name", rounding);
            NoteTotal_Value = new CellFormat("NoteTotal_Value", rounding);

            this.seperator = new[] { "_" };
            bypassBorders = disableBorderSet;
        }

        public void ApplyCellFormat(string FormatType, Range range, string altNumberFormat = "")
        {
            try
            {
                CellFormat format = null;
                // This is a lookup by name: an unknown FormatType, such as "Header_2_Value" or
                // "Line_1_Name", gives null and the range is left unchanged.
                PropertyInfo propertyInfo = GetType().GetProperty(FormatType);
                if (propertyInfo != null)
                {
                    format = (CellFormat)propertyInfo.GetValue(this, null);
                    range.Font.Name = format.FontName;
                    range.Font.Size = format.FontSize;
                    range.Font.Bold = format.FontBold;
                    range.Font.Color = format.FontColor;
                    range.IndentLevel = format.Indent;
                    // A null WrapText leaves the cell's current wrap setting in place.
                    if (format.WrapText != null)
                    {
                        range.WrapText = format.WrapText;
                    }
                        
                        

                    // An empty altNumberFormat means the style's own TextFormat is used.
                    if (altNumberFormat == "")
                    {
                        range.NumberFormat = format.TextFormat;
                    }
                    else
                    {
                        range.NumberFormat = altNumberFormat;
                    }

                    // The outer top and bottom edges use the highlight colour, and a thick white
                    // inside-vertical border visually splits adjacent cells of a multi-column
                    // range.
                    if ((format.ApplyBorders) && (!bypassBorders))
                    {
                        ApplyBorder(range, Pos.Top, XlLineStyle.xlContinuous, GlobalFormatting.HighlightColor);
                        ApplyBorder(range, Pos.Bottom, XlLineStyle.xlContinuous, GlobalFormatting.HighlightColor);
                        ApplyBorder(range, Pos.VMiddle, XlLineStyle.xlContinuous, System.Drawing.Color.White,
                            XlBorderWeight.xlThick);//White
                    }
                }
            }
            finally
            {
                // The range is released here whether or not a style was found.
                ComHelper.ReleaseCom(ref range, "range");
            }
        }

        /// <summary>
        /// Maps a Pos to one Excel border and sets its line style, colour and weight. Pos.All
        /// recurses over the four outer edges only, not the inside lines. Any COM error is
        /// swallowed, so a failed border does not stop the rest of the formatting.
        /// </summary>
        public void ApplyBorder(Range range, Pos position, XlLineStyle style, Color color, XlBorderWeight weight = XlBorderWeight.xlThin)
        {
            Border border = null;
            try
            {
                switch (position)
                {
                    case Pos.Left:
                        border = range.Borders[XlBordersIndex.xlEdgeLeft];
                        break;
                    case Pos.Right:
                        border = range.Borders[XlBordersIndex.xlEdgeRight];
                        break;
                    case Pos.Top:
                        border = range.Borders[XlBordersIndex.xlEdgeTop];
                        break;
                    case Pos.Bottom:
                        border = range.Borders[XlBordersIndex.xlEdgeBottom];
                        break;
                    case Pos.HMiddle:
                        border = range.Borders[XlBordersIndex.xlInsideHorizontal];
                        break;
                    case Pos.VMiddle:
                        border = range.Borders[XlBordersIndex.xlInsideVertical];
                        break;
                    case Pos.All:
                        ApplyBorder(range, Pos.Left, style, color, weight);
                        ApplyBorder(range, Pos.Right, style, color, weight);
                        ApplyBorder(range, Pos.Top, style, color, weight);
                        ApplyBorder(range, Pos.Bottom, style, color, weight);

                        return;
                }


                // The border stays null for a Pos value the switch does not handle, and then
                // nothing is set.
                if (border != null)
                {
                    border.LineStyle = style;
                    border.Color = color;
                    border.Weight = weight;
                }
            }
            catch
            {
            }
            finally
            {
                ComHelper.ReleaseCom(ref border, "border");
            }
        }

        /// <summary>
        /// Styles every used row between rowStart and rowEnd by its Formatting column, then clears
        /// the Links cell on header rows.
        /// </summary>
        public void FormatWorkpaperSheet(Worksheet ws, int rowStart, int rowEnd = 0)
        {
            Range currentRange = null;
            try
            {
                if (ws == null)
                {
                    throw new ArgumentNullException(nameof(ws));
                }

                currentRange = ws.UsedRange;

                // Rows are clamped to the used range. With UsedRange starting at row 3 and holding
                // 10 rows, the last used row is 3+10-1=12. So rowStart 1 becomes 3, rowEnd 20
                // becomes 12, and rowEnd 0 means through row 12.
                rowStart = Math.Max(rowStart, currentRange.Row);

                if (rowEnd == 0)
                {
                    rowEnd = currentRange.Row + currentRange.Rows.Count - 1;
                }
                else
                {
                    rowEnd = Math.Min(currentRange.Row + currentRange.Rows.Count - 1, rowEnd);
                }

                List<ColumnInfo> columns = ws.GetColumnInfo();

                // GetValueOrDefault turns a missing column into 0.
                int linksColumnNumber = columns.GetColumnInt("Links").GetValueOrDefault();
                int formattingColumnNumber = columns.GetColumnInt("Formatting").GetValueOrDefault();

                for (int rowNum = rowStart; rowNum <= rowEnd; rowNum++)
                {
                    Range row = ws.Rows[rowNum] as Range;
                    Range currentCell = null;
                    Range formattingCell = null;
                    // Any exception inside one row is swallowed, so the remaining rows are still
                    // processed.
                    try
                    {
                        if (row == null)
                        {
                            continue;
                        }
                        FormatWorkpaperRow(row, columns);

                        formattingCell = row.Cells[1, formattingColumnNumber] as Range;

                        if (formattingCell == null)
                        {
                            continue;
                        }

                        // Only the part before the first underscore is compared. So "Header_1" and
                        // "Header_4" match while "NoteHeader" does not, and for matching rows the
                        // Links cell is cleared.
                        if (formattingCell.Value.ToString().Split(seperator, StringSplitOptions.None)[0] == "Header")
                        {
                            currentCell = row.Cells[1, linksColumnNumber] as Range;

                            if (currentCell != null) currentCell.ClearContents();
                        }
                    }
                    catch { }
                    finally
                    {
                        if (formattingCell != null) ComHelper.ReleaseCom(ref formattingCell, "cellFormat");
                        if (currentCell != null) ComHelper.ReleaseCom(ref currentCell, "cell");
                        if (row != null) ComHelper.ReleaseCom(ref row, "row");
                    }
                }
            }
            catch (Exception e)
            {
               // Failures outside the row loop, such as a null sheet, are logged as warnings and
               // not rethrown.
               Log.Warning(e, "Error formatting workpaper sheet");
            }
            finally
            {
                ComHelper.ReleaseCom(ref currentRange, "usedRange");
            }
        }

        /// <summary>
        /// Reads the row's format code and caps its level. It styles the AccountName cell with the
        /// _Name variant, and the Balance and Comparatives cells with the _Value variant.
        /// </summary>
        private void FormatWorkpaperRow(Range row, List<ColumnInfo> columns, string altNumberFormat = "")
        {
            Range formatTypeRange = row.Cells[1, columns.GetColumnInt("Formatting")] as Range;
            string formatType = (string)formatTypeRange.Value2;

            if (string.IsNullOrEmpty(formatType))
            {
                return;
            }

            string[] formatTemp = formatType.Split(seperator, StringSplitOptions.None);
            // Example: "Total_7" splits into "Total" and "7"; since 7 > 5 the code becomes
            // "Total_5", giving Total_5_Name and Total_5_Value. int.Parse throws on a non-numeric
            // level, which ends this row through the caller's per-row catch.
            if (formatTemp.Count() > 1)
            {
                if (int.Parse(formatTemp[1]) > DefinedLevels)
                {
                    formatTemp[1] = DefinedLevels.ToString();
                    formatType = string.Join("_", formatTemp);
                }
            }


            Range accountNameRange = row.Cells[1, columns.GetColumnInt("AccountName")] as Range;
            ApplyCellFormat(formatType + "_Name", accountNameRange, altNumberFormat);

            Range balanceRange = row.Cells[1, columns.GetColumnInt("Balance")] as Range;
            ApplyCellFormat(formatType + "_Value", balanceRange, altNumberFormat);

            Range comparativesRange = row.Cells[1, columns.GetColumnInt("Comparatives")] as Range;
            ApplyCellFormat(formatType + "_Value", comparativesRange, altNumberFormat);

            ComHelper.ReleaseCom(ref formatTypeRange, "formatTypeRange");
            ComHelper.ReleaseCom(ref accountNameRange, "accountNameRange");
            ComHelper.ReleaseCom(ref balanceRange, "balanceRange");
            ComHelper.ReleaseCom(ref comparativesRange, "comparativesRange");
        }
    }

    /// <summary>
    /// Parses the format code of one sheet row into Type, Level and a level-capped text without
    /// touching Excel.
    /// </summary>
    class FormatRow
    {
        /// <summary>
        /// The level cap is supplied per instance, unlike the Formatting constant.
        /// </summary>
        private readonly int DefinedLevels;
        public static string HeaderPrefix = "Header";
        public static string LinePrefix = "Line";
        public static string TotalPrefix = "Total";

        public int RowNo { get; set; }
        public string FormatText { get; set; }
        public string LimitedFormatText { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The substring checks run in the order Header, Line, Total. So "NoteHeader" and
        /// "PolicyHeader" count as Header and "NoteTotal" as Total. A type containing none of the
        /// three, such as "NoteText", is Blank.
        /// </summary>
        public RowType RowType
        {
            get
            {
                if (Type.Contains(HeaderPrefix))
                {
                    return RowType.Header;
                }
                if (Type.Contains(LinePrefix))
                {
                    return RowType.Content;
                }
                if (Type.Contains(TotalPrefix))
                {
                    return RowType.Total;
                }
                return RowType.Blank;
            }
        }
        public int? Level { get; set; }

        /// <summary>
        /// A level of 0 makes the row invalid; a missing or non-numeric level does not.
        /// </summary>
        public bool IsValid => RowNo > 0 && !string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Type) && (!Level.HasValue || Level.Value != 0);

        /// <summary>
        /// The order matters: DefinedLevels is assigned before GetLevel uses it, and Type and Level
        /// are set before GetLimitedFormatText reads IsValid.
        /// </summary>
        public FormatRow(int rowNo, string text, int definedLevels)
        {
            RowNo = rowNo;
            FormatText = text;
            DefinedLevels = definedLevels;
            // Within this class, GetType() binds to the private method below, not to
            // object.GetType.
            Type = GetType();
            Level = GetLevel();
            LimitedFormatText = GetLimitedFormatText();
        }

        /// <summary>
        /// Returns the text before the first underscore, or null for null or empty text.
        /// </summary>
        private string GetType()
        {
            if (string.IsNullOrEmpty(FormatText))
            {
                return null;
            }

            string[] formatTemp = FormatText.Split('_');
            if (formatTemp.Count() > 0)
            {
                return formatTemp[0];
            }

            return null;
        }

        /// <summary>
        /// Example: "Line_9" with definedLevels 5 gives 5, while "Line_x" and "Line" give null.
        /// </summary>
        private int? GetLevel()
        {
            string[] formatTemp = FormatText.Split('_');
            if (formatTemp.Count() > 1)
            {
                int level = 0;
                if (int.TryParse(formatTemp[1], out level))
                {
                    return Math.Min(level, DefinedLevels);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Example: "Total_8" with 5 levels gives "Total_5", and "Header" stays "Header".
        /// "Header_0" is invalid and gives an empty string.
        /// </summary>
        private string GetLimitedFormatText()
        {
            if (IsValid)
            {
                if (!Level.HasValue)
                {
                    return Type;
                }

                return $"{Type}_{Level.Value}";
            }

            return string.Empty;
        }
    }
}
