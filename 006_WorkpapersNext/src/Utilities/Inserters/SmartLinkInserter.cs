/*
 * Adds an index row with a fresh GUID Ref and HasRolledOver set. It then reads the selection's
 * FileName as a small XML fragment and turns it into a hyperlink and a caption on the target
 * sheet. The element's href becomes the hyperlink in the Links column. Its text goes into the
 * Notes column in trial balance mode or the Title column otherwise. The link cell takes the
 * formats of row 2 in its column.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

using Microsoft.Office.Interop.Excel;
using Serilog;

using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Translation;

using Range = Microsoft.Office.Interop.Excel.Range;
using Type = System.Type;

using XlPasteType = Microsoft.Office.Interop.Excel.XlPasteType;
using XlPasteSpecialOperation = Microsoft.Office.Interop.Excel.XlPasteSpecialOperation;

namespace Workpapers.Next.Utilities.Inserters
{
    public class SmartLinkInserter : WorkpaperRecordInserter
    {
        protected override Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            param.WorkpaperRecord.Ref = Guid.NewGuid().ToString();
            param.WorkpaperRecord.HasRolledOver = true;
            new WorkpaperRecordRepository(index).Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow);



            ImportSmartLink(param.Config.ApplicationType.Mode == Mode.TrialBalance, param.Columns, param.SelectionResult, param.InsertRow);
            return Task.CompletedTask;
        }

        private void ImportSmartLink(bool isTb, System.Collections.Generic.List<ColumnInfo> columns,
                                     WorkpaperSelectionResult selectionResult, int insertRow)
        {
            AppState.SetStatusBar("Setting up SmartLink...");
            int? linkCol = columns.GetColumnInt(Words.Links.LangText());
            // Columns are found by their translated header words, so the lookup follows the
            // current language.
            int? infoCol = columns.GetColumnInt(isTb ? Words.Notes.LangText() : Words.Title.LangText());
            string title = string.Empty;
            string linkFileName = string.Empty;
            // A bare ampersand is not valid XML, so each & is escaped before parsing; an ampersand
            // already written as &amp; becomes &amp;amp; and reads back as &amp;.
            string insertFileName = selectionResult.FileName.Replace("&", "&amp;");
            try
            {
                // For example <a href="C:\Files\Cash.xlsx">Cash</a> yields the link
                // C:\Files\Cash.xlsx and the title Cash.
                using (XmlReader reader = XmlReader.Create(new StringReader(insertFileName)))
                {
                    // The href attribute of each element becomes the link target, and text nodes
                    // become the title. If an element or text node repeats, the last one wins.
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                reader.MoveToAttribute("href");
                                linkFileName = reader.Value;
                                break;
                            case XmlNodeType.Text:
                                title = reader.Value;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse error is only logged: values read before the error are kept, and the
                // hyperlink and caption are still written with them, possibly empty.
                Log.Logger.AddThreadDetails().Error(ex, "An error occurred whilst importing a smart link");
            }

            Range linkRange = selectionResult.TargetSheet.Cells[insertRow, linkCol] as Range;

            if (linkRange != null)
            {
                // The anchor is the same cell, fetched again from the sheet.
                linkRange.Hyperlinks.Add(selectionResult.TargetSheet.Cells[insertRow, linkCol],
                                         linkFileName,
                                         Type.Missing,
                                         Type.Missing,
                                         Type.Missing);

                // Row 2 of the Links column is the format source; only its formats are pasted onto
                // the new link cell.
                Range cellRange = selectionResult.TargetSheet.Cells[2, linkCol] as Range;

                cellRange?.Copy();
                linkRange.PasteSpecial(XlPasteType.xlPasteFormats,
                                       XlPasteSpecialOperation.xlPasteSpecialOperationNone,
                                       false,
                                       false);
                Range infoRange = selectionResult.TargetSheet.Cells[insertRow, infoCol] as Range;
                // The caption is written only when the link cell exists; a missing info cell is
                // skipped.
                infoRange?.set_Value(Type.Missing, title);
            }
        }
    }
}
