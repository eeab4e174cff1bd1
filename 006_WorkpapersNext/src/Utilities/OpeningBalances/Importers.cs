/*
 * Copies closing balances from an import worksheet into the opening-balance named ranges of a
 * destination worksheet, inside an Excel add-in. Each public method records both sheets'
 * ProtectContents flag and unprotects them. It then performs its copy, restores the recorded flags
 * in a finally block and releases the Range COM objects it obtained. ImportFixedList matches rows
 * by identifier, using a column layout encoded in the range name and parsed by
 * ParseFixedListRangeName. ImportDynamicList and ImportDynamicBalances resize the destination to
 * the source's row count before copying, and ImportSingle copies one cell. Those three read the
 * source from the name with "OB" replaced by "CB".
 */
using Microsoft.Office.Interop.Excel;
using System;
using Utils = Workpapers.Next.Utilities.AutoInserts.AutoInsertUtils;

namespace Workpapers.Next.Utilities.OpeningBalances
{
    public class Importers
    {
        public Importers()
        {
            // Only sets Excel's status bar text; nothing in this class resets it.
            AddinModule.CurrentInstance.ExcelApp.StatusBar = "Importing Balances";
        }

        /// <summary>
        /// Copies the closing value of each identified source row into the opening column of the
        /// destination row with the same identifier. Rows without a match, and destination cells
        /// holding a formula, are left untouched.
        /// </summary>
        public void ImportFixedList(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
        {
            Range importRange = null;
            Range destinationRange = null;
            Range importRow = null;
            Range destinationRow = null;
            // Captured before unprotecting so the finally puts each sheet back as it was,
            // including when the ArgumentException below is thrown.
            bool DestinationContentsProtected = destinationWorkSheet.ProtectContents;
            bool importProtected = importWorkSheet.ProtectContents;
            try
            {
                Utils.Protect(destinationWorkSheet, false);
                Utils.Protect(importWorkSheet, false);

                FixedListDetails thisFixedList = ParseFixedListRangeName(rngName);
                FixedListDetails DestinationFixedList = null;
                if (thisFixedList == null)
                {
                    throw new ArgumentException($"Range name of {rngName} is not in a valid format for performing opening balance rollovers.");
                }
                // Unlike the other imports, the source name is used unchanged, with no OB to CB
                // conversion; a missing source range ends the import silently.
                importRange = Common.RangeUtils.GetNamedRange(importWorkSheet, rngName);
                if (importRange == null)
                {
                    return;
                }
                else
                {
                    // Finds the destination list by the Name part only, so the two sheets may lay
                    // out their columns differently. For example, FixedListDebtors.1_4_5 on the
                    // source pairs with FixedListDebtors.2_6_7 on the destination.
                    foreach (Name rng in destinationWorkSheet.Names)
                    {
                        // Sheet-scoped names read as Sheet!Name; names without a '!' are skipped.
                        string[] fullname = rng.Name.Split('!');
                        if (fullname.Length >= 2)
                        {
                            DestinationFixedList = ParseFixedListRangeName(fullname[1]);
                            if ((DestinationFixedList != null) &&
                                (DestinationFixedList.Name == thisFixedList.Name))
                            {
                                destinationRange = Common.RangeUtils.GetNamedRange(destinationWorkSheet, fullname[1]);
                                if (destinationRange != null)
                                {
                                    break;
                                }
                                // A matching name whose range cannot be resolved ends the import
                                // without copying anything.
                                return;
                            }
                        }
                    }

                    // Re-tests the last parsed name. After a break it matches, but if the loop ran
                    // out, DestinationFixedList is null or a different list, so nothing is copied.
                    if ((DestinationFixedList != null) && (DestinationFixedList.Name == thisFixedList.Name))
                    {
                        // RowIdentifier is a 1-based column index within the named range, not a
                        // sheet column number.
                        importRow = importRange.Columns[thisFixedList.RowIdentifier] as Range;
                        destinationRow = destinationRange.Columns[DestinationFixedList.RowIdentifier] as Range;
                        foreach (Range rowId in importRow.Cells)
                        {
                            // Blank identifier cells are skipped and never searched for.
                            if ((rowId.Value2 != null) && (!String.IsNullOrEmpty(rowId.Value2.ToString())))
                            {
                                //find a matching cell in the destination if there is one. If not...do nothing
                                Range matchingCell = null;
                                Range importRowVal = null;
                                Range destRowValue = null;
                                try
                                {
                                    // The search uses whole-cell matching, so "Cash" does not
                                    // match "Cash at bank". It covers the identifier column only,
                                    // and the first hit wins.
                                    matchingCell = destinationRow.Find(
                                        What: rowId.Value,
                                        After: Type.Missing,
                                        LookIn: XlFindLookIn.xlValues,
                                        LookAt: XlLookAt.xlWhole,
                                        SearchOrder: Type.Missing,
                                        SearchDirection: XlSearchDirection.xlNext,
                                        MatchCase: Type.Missing,
                                        MatchByte: Type.Missing,
                                        SearchFormat: Type.Missing
                                        );

                                    if (matchingCell != null)
                                    {
                                        // Converts sheet rows to 1-based offsets within each
                                        // range. With importRange starting on row 10 and the
                                        // identifier on row 12, the offset is 12 - 10 + 1 = 3,
                                        // read from ClosingColumn; the destination cell is located
                                        // the same way in OpeningColumn.
                                        importRowVal = importRange.Cells[(rowId.Row - importRange.Row) + 1, thisFixedList.ClosingColumn] as Range;
                                        destRowValue = destinationRange.Cells[(matchingCell.Row - destinationRange.Row) + 1, DestinationFixedList.OpeningColumn] as Range;
                                        // Only cells without a formula are overwritten, so
                                        // calculated opening balances keep their formulas; Value2
                                        // copies the raw value, for example dates as serial
                                        // numbers.
                                        if ((importRowVal != null) && (destRowValue != null) && (destRowValue.HasFormula != null) && (!bool.Parse(destRowValue.HasFormula.ToString())))
                                        {
                                            destRowValue.Value2 = importRowVal.Value2;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (matchingCell != null)
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(matchingCell);
                                    }
                                    if (importRowVal != null)
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(importRowVal);
                                    }
                                    if (destRowValue != null)
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(destRowValue);
                                    }
                                    // Each identifier cell is released as soon as its row is
                                    // handled, rather than after the whole loop.
                                    if (rowId != null)
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(rowId);
                                    }
                                }

                            }
                        }
                    }
                    return;
                }
            }
            finally
            {
                if (importRow != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(importRow);
                }
                if (destinationRow != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationRow);
                }

                if (importRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(importRange);
                }
                if (destinationRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationRange);
                }
                // Protection is restored after the ranges are released, on every exit path
                // including the early returns and the exception above.
                Utils.Protect(destinationWorkSheet, DestinationContentsProtected);
                Utils.Protect(importWorkSheet, importProtected);
            }
        }

        /// <summary>
        /// Parses names of the form
        /// FixedList&lt;suffix&gt;.&lt;row&gt;_&lt;closing&gt;_&lt;opening&gt;. For example,
        /// FixedListDebtors.2_5_6 gives Name FixedListDebtors, RowIdentifier 2, ClosingColumn 5 and
        /// OpeningColumn 6. It returns null when the name does not start with FixedList, has other
        /// than exactly one '.', has fewer than three '_' parts or has a non-integer part. Parts
        /// after the third are ignored.
        /// </summary>
        private FixedListDetails ParseFixedListRangeName(string rangeName)
        {
            FixedListDetails thisDetails = new FixedListDetails();
            try
            {
                if (String.IsNullOrEmpty(rangeName) ||
                    !rangeName.StartsWith("FixedList"))
                    return null;

                string[] parts = rangeName.Split('.');
                if (parts.Length != 2)
                    return null;

                thisDetails.Name = parts[0];

                string[] details = parts[1].Split('_');
                if (details.Length < 3)
                    return null;

                thisDetails.RowIdentifier = int.Parse(details[0]);
                thisDetails.ClosingColumn = int.Parse(details[1]);
                thisDetails.OpeningColumn = int.Parse(details[2]);
                return thisDetails;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Makes the destination list as tall as the CB source and then assigns the source's value
        /// array to it, so destination formulas are replaced by values. Nothing happens if either
        /// range is missing.
        /// </summary>
        public void ImportDynamicList(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
        {
            Range importRange = null;
            Range destinationRange = null;
            bool DestinationContentsProtected = destinationWorkSheet.ProtectContents;
            bool importProtected = importWorkSheet.ProtectContents;
            try
            {
                Utils.Protect(destinationWorkSheet, false);
                Utils.Protect(importWorkSheet, false);
                // Replace changes every "OB" in the name, not only a prefix or suffix.
                importRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(importWorkSheet, rngName.Replace("OB", "CB"));
                destinationRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(destinationWorkSheet, rngName);
                if (importRange != null)
                {
                    if (destinationRange == null)
                    {
                        return;
                    }

                    // Only row counts are reconciled; column counts are taken as they are.
                    Range ImportRange = importRange.Rows;
                    Range DestinationRange = destinationRange.Rows;

                    if (ImportRange.Count > DestinationRange.Count)
                    {
                        // For example, a 5-row source and a 3-row destination give 2 insertions.
                        // Each pass copies the entire sheet row holding the destination's last row
                        // and inserts the copy there, pushing the original down. The new rows
                        // therefore carry that row's formats and formulas.
                        int NoRowsToAdd = ImportRange.Count - DestinationRange.Count;
                        for (int i = 0; i < NoRowsToAdd; i++)
                        {
                            Range cell = destinationRange.Cells[DestinationRange.Count, 1] as Range;
                            Range row = cell.EntireRow;
                            row.Copy();
                            row.Insert(XlInsertShiftDirection.xlShiftDown);
                            if (cell != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                            }
                            if (row != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                            }
                        }
                    }
                    if (ImportRange.Count < DestinationRange.Count)
                    {
                        // Deletes the entire sheet row at the bottom of the named range once per
                        // surplus row, which also removes any cells on those rows outside the
                        // range.
                        int NoRowsToRemove = DestinationRange.Count - ImportRange.Count;
                        for (int i = 0; i < NoRowsToRemove; i++)
                        {
                            Range cell = destinationRange.Cells[destinationRange.Rows.Count, 1] as Range;
                            Range row = cell.EntireRow;
                            row.Delete();
                            if (cell != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                            }
                            if (row != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                            }
                        }
                    }
                    // The name is looked up again after resizing so the assignment targets the
                    // resized area; the whole 2-D value array is written in one call.
                    destinationRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(destinationWorkSheet, rngName);
                    destinationRange.Value = importRange.Value;
                    if (ImportRange != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ImportRange);
                    }
                    if (DestinationRange != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(DestinationRange);
                    }
                }
                return;
            }
            finally
            {
                if (importRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(importRange);
                }
                if (destinationRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationRange);
                }
                Utils.Protect(destinationWorkSheet, DestinationContentsProtected);
                Utils.Protect(importWorkSheet, importProtected);
            }
        }

        /// <summary>
        /// Uses the same resizing as ImportDynamicList, but the data moves through the clipboard
        /// and is pasted as values only, into the range obtained before resizing.
        /// </summary>
        public void ImportDynamicBalances(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
        {
            Range importRange = null;
            Range DestinationRange = null;
            bool DestinationContentsProtected = destinationWorkSheet.ProtectContents;
            bool importProtected = importWorkSheet.ProtectContents;
            try
            {
                Utils.Protect(destinationWorkSheet, false);
                Utils.Protect(importWorkSheet, false);
                importRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(importWorkSheet, rngName.Replace("OB", "CB"));
                DestinationRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(destinationWorkSheet, rngName);
                if (importRange != null)
                {
                    if (DestinationRange == null)
                    {
                        return;
                    }

                    Range ImportRange = importRange.Rows;
                    Range MyDestinationRange = DestinationRange.Rows;

                    if (ImportRange.Count > MyDestinationRange.Count)
                    {
                        int NoRowsToAdd = ImportRange.Count - MyDestinationRange.Count;
                        for (int i = 0; i < NoRowsToAdd; i++)
                        {
                            Range cell = DestinationRange.Cells[MyDestinationRange.Count, 1] as Range;
                            Range row = cell.EntireRow;
                            row.Copy();
                            row.Insert(XlInsertShiftDirection.xlShiftDown);
                            if (cell != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                            }
                            if (row != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                            }
                        }
                    }
                    if (ImportRange.Count < MyDestinationRange.Count)
                    {
                        int NoRowsToRemove = MyDestinationRange.Count - ImportRange.Count;
                        for (int i = 0; i < NoRowsToRemove; i++)
                        {
                            Range cell = DestinationRange.Cells[MyDestinationRange.Count, 1] as Range;
                            Range row = cell.EntireRow;
                            row.Delete();
                            if (cell != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                            }
                            if (row != null)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                            }
                        }
                    }
                    // Copy followed by PasteSpecial values replaces the clipboard contents. Only
                    // values reach the destination, not the source's formats or formulas.
                    importRange.Copy();
                    DestinationRange.PasteSpecial(XlPasteType.xlPasteValues, XlPasteSpecialOperation.xlPasteSpecialOperationNone);

                    if (ImportRange != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ImportRange);
                    }
                    if (MyDestinationRange != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(MyDestinationRange);
                    }
                }
                return;
            }
            finally
            {
                if (importRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(importRange);
                }
                if (DestinationRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(DestinationRange);
                }
                Utils.Protect(destinationWorkSheet, DestinationContentsProtected);
                Utils.Protect(importWorkSheet, importProtected);
            }
        }

        /// <summary>
        /// Copies only the top-left cell of the CB source to the top-left cell of the destination,
        /// and the rest of either range is ignored. A null source value leaves the destination
        /// unchanged.
        /// </summary>
        public void ImportSingle(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
        {
            Range importRange = null;
            Range destinationRange = null;
            bool DestinationContentsProtected = destinationWorkSheet.ProtectContents;
            bool importProtected = importWorkSheet.ProtectContents;
            try
            {
                Utils.Protect(destinationWorkSheet, false);
                Utils.Protect(importWorkSheet, false);
                importRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(importWorkSheet, rngName.Replace("OB", "CB"));
                destinationRange = Workpapers.Next.Common.RangeUtils.GetNamedRange(destinationWorkSheet, rngName);
                if (importRange != null)
                {
                    if (destinationRange == null)
                    {
                        return;
                    }

                    Range destCell = destinationRange.Cells[1, 1] as Range;
                    Range importCell = importRange.Cells[1, 1] as Range;

                    if (importCell.Value != null)
                    {
                        try
                        {
                            // A TargetInvocationException from this write is swallowed, leaving
                            // the destination as it was while the finally still releases the
                            // ranges and restores protection.
                            destCell.Value = importCell.Value;
                        }
                        catch (System.Reflection.TargetInvocationException)
                        {
                        }
                    }

                    if (destCell != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(destCell);
                    }
                    if (importCell != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(importCell);
                    }
                }
            }
            finally
            {
                if (importRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(importRange);
                }
                if (destinationRange != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(destinationRange);
                }
                Utils.Protect(destinationWorkSheet, DestinationContentsProtected);
                Utils.Protect(importWorkSheet, importProtected);
            }
        }
    }

    /// <summary>
    /// Column layout parsed from a FixedList range name. The three numbers are 1-based column
    /// indexes relative to the named range, and Name is the part before the '.' used to pair source
    /// and destination lists.
    /// </summary>
    internal class FixedListDetails
    {
        public string Name { get; set; }
        public int RowIdentifier { get; set; }
        public int ClosingColumn { get; set; }
        public int OpeningColumn { get; set; }
    }
}
