/*
 * Creates an index row for a new record, then lets the user choose a link target for that row's
 * Links cell through Excel's Insert Hyperlink dialog. If no usable hyperlink results, the whole
 * row is deleted again. Otherwise the cell takes the formats of row 2 in the same column, a title
 * is derived from the hyperlink, and the row is updated. One repository instance serves both the
 * Create and the later Update, and the range and hyperlink COM objects are released in finally
 * blocks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Inserters
{
    public class HyperlinkInserter : WorkpaperRecordInserter
    {
        protected override Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            using (var repo = new WorkpaperRecordRepository(index))
            {
                param.WorkpaperRecord.Ref = Guid.NewGuid().ToString();
                param.WorkpaperRecord.HasRolledOver = true;
                repo.Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow, false);

                // The column index comes from the Links header in param.Columns and may be null
                // when no such column exists.
                int? linkCol = RangeUtils.GetColumnInt(param.Columns, "Links");
                // ReSharper disable once AssignNullToNotNullAttribute
                Range infoRange = param.SelectionResult.TargetSheet.Cells[param.InsertRow, linkCol] as Range;

                using (UndockExcel undock = new UndockExcel())
                {
                    try
                    {
                        // With no cell to work on, the row written by Create stays and no dialog
                        // is shown.
                        if (infoRange == null)
                        {
                            return Task.CompletedTask;
                        }

                        // Existing hyperlinks are cleared first, so any hyperlink found after the
                        // dialog closes was added through it; selecting the cell makes it the
                        // dialog's target.
                        infoRange.ClearHyperlinks();
                        infoRange.Select();
                        AddinModule.CurrentInstance.ExcelApp.Dialogs[XlBuiltInDialog.xlDialogInsertHyperlink].Show();

                        // An empty collection, or a first hyperlink whose SubAddress equals the
                        // literal Go_FollowHyperlink, counts as no link, and the row just created
                        // is removed.
                        if (infoRange.Hyperlinks.Count == 0 || infoRange.Hyperlinks[1].SubAddress == "Go_FollowHyperlink")
                        {
                            infoRange.EntireRow.Delete();
                        }
                        else
                        {
                            Range templateLinkRange = null;
                            try
                            {
                                // Row 2 of the Links column is the format source; only formats are
                                // pasted, so the cell's value stays.
                                templateLinkRange = param.SelectionResult.TargetSheet.Cells[2, linkCol] as Range;

                                templateLinkRange?.Copy();
                                infoRange.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone, false, false);
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref templateLinkRange);
                            }

                            Hyperlink hyperlink = infoRange.Hyperlinks[1];
                            try
                            {
                                string newValue = hyperlink.TextToDisplay;
                                // Display text shorter than 3 characters falls back to the last
                                // backslash-separated part of Address, or of SubAddress when
                                // Address is null; for example C:\Files\Bank.xlsx gives Bank.xlsx.
                                // A null display text is not replaced, because the lifted
                                // comparison null < 3 is false, and then no title is set.
                                if (newValue?.Length < 3)
                                {
                                    newValue = hyperlink.Address ?? hyperlink.SubAddress;
                                    newValue = newValue?.Split('\\').Last();
                                }

                                if (!String.IsNullOrWhiteSpace(newValue))
                                {
                                    param.WorkpaperRecord.SetTitle(param.Config.ApplicationType.Mode, newValue);
                                }
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref hyperlink);
                            }

                            // Rewrites the row at InsertRow with the title set above; if no title
                            // was derived, the record is written unchanged.
                            repo.Update(param.WorkpaperRecord, param.InsertRow);
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref infoRange, "range", false);
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
