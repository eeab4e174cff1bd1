/*
 * Maps workpaper records to and from rows of an Excel index sheet, named "Index" when taken from a
 * workbook, with row 1 holding the column names that GetColumnInfo resolves. The read methods scan
 * from row 2 to the last used row and turn matching rows into records through
 * ReadObjectProperties. Create inserts a row, copies formulas and formats from a template row,
 * sets the status, writes the record and appends a Created entry to the status log. Delete removes
 * the row and then either deletes the backing worksheet or runs removal commands. A method given
 * disposeOnceDone true calls Dispose in its finally block, even when it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Import;
using Workpapers.Next.Repositories;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Model
{
    public class WorkpaperRecordRepository : ExcelRepositoryBase<WorkpaperRecord>
    {

        public WorkpaperRecordRepository(Worksheet index) : base(index) {}
        public WorkpaperRecordRepository(Workbook workbook) : base(workbook, "Index") { }

        // Read
        public override IEnumerable<WorkpaperRecord> ReadAll(bool disposeOnceDone = false)
        {
            // Returns only rows whose WPType parses to a WorkpaperType. Rows whose type reports
            // IsOfType(ReferenceType.None) are dropped, and so are blank or unparsable ones.
            try
            {
                var workpaperRecords = new List<WorkpaperRecord>();
                var columnInfo = Sheet.GetColumnInfo();
                var range = Sheet.UsedRange;
                // UsedRange need not start at row 1, so the last row is its first row plus its row
                // count minus one: a range starting at row 3 with 5 rows ends at row 7. A value
                // below 2 means there is at most a header row.
                var lastRow = range.Row + range.Rows.Count - 1;
                if (lastRow >= 2)
                {
                    // Cycle through instances and create new record
                    for (var row = 2; row <= lastRow; row++)
                    {
                        var type = columnInfo.GetColumnValueString("WPType", Sheet, row);

                        // Parsing ignores case, so "worksheet" and "Worksheet" both match.
                        var isWorkpaper = !string.IsNullOrEmpty(type) && Enum.TryParse(type, true, out WorkpaperType wpType) && !wpType.IsOfType(ReferenceType.None);
                        if (isWorkpaper)
                        {
                            var record = ReadObjectProperties(columnInfo, row);
                            // Keeping the row number lets Update(record) write back to the same
                            // row. A row of 0 means the record did not come from the sheet.
                            record.ExcelRow = row;
                            record.IsValid = true;
                            workpaperRecords.Add(record);
                        }
                    }
                }
                return workpaperRecords;
            }
            finally
            {
                if(disposeOnceDone) Dispose();
            }
        }
        /// <summary>
        /// Picks rows that have both a SortId and a Formatting value, whatever their WPType.
        /// </summary>
        public List<WorkpaperRecord> ReadAllTrialBalanceAccounts(bool disposeOnceDone = false)
        {
            try
            {
                var workpaperRecords = new List<WorkpaperRecord>();
                var columnInfo = Sheet.GetColumnInfo();
                var range = Sheet.UsedRange;
                var lastRow = range.Row + range.Rows.Count - 1;
                if (lastRow >= 2)
                {
                    // Cycle through instances and create new record
                    for (var row = 2; row <= lastRow; row++)
                    {
                        var sortId = columnInfo.GetColumnValueString("SortId", Sheet, row);
                        var formatting = columnInfo.GetColumnValueString("Formatting", Sheet, row);
                        if (!string.IsNullOrEmpty(sortId)
                            && !string.IsNullOrEmpty(formatting))
                        {
                            var record = ReadObjectProperties(columnInfo, row);
                            record.ExcelRow = row;
                            record.IsValid = true;
                            workpaperRecords.Add(record);
                        }
                    }
                }
                return workpaperRecords;
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }
        public List<string> ReadAllSections(bool disposeOnceDone = false)
        {
            try
            {
                var workpaperRecords = new List<string>();
                var columnInfo = Sheet.GetColumnInfo();
                var range = Sheet.UsedRange;
                var lastRow = range.Row + range.Rows.Count - 1;
                if (lastRow >= 2)
                {
                    for (var row = 2; row <= lastRow; row++)
                    {
                        // A section row has no SortId and a Mode longer than three characters. The
                        // first three characters are cut off, so "01 Assets" yields "Assets".
                        var sortId = columnInfo.GetColumnValueString("SortId", Sheet, row);
                        var mode = columnInfo.GetColumnValueString("Mode", Sheet, row);
                        if (string.IsNullOrEmpty(sortId) && mode?.Length > 3) // Modes carry a grouping and sort prefix ahead of the section name.
                        {
                            var section = mode.Substring(3, mode.Length - 3);
                            workpaperRecords.Add(section);
                        }
                    }
                }
                // A section named on several rows is returned only once.
                return workpaperRecords.Distinct().ToList();
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }

        public bool HasUndownloaded(bool disposeOnceDone = false)
        {
            try
            {
                var columnInfo = Sheet.GetColumnInfo();
                var range = Sheet.UsedRange;
                var lastRow = range.Row + range.Rows.Count - 1;
                // Checks from row 4 down, so rows 2 and 3 are never looked at. It returns as soon
                // as one row of type UndownloadedTemplate is found.
                if (lastRow >= 4)
                {
                    for (var row = 4; row <= lastRow; row++)
                    {
                        var type = columnInfo.GetColumnValueString("WPType", Sheet, row);
                        var isWorkpaper = !string.IsNullOrEmpty(type) && Enum.TryParse(type, true, out WorkpaperType wpType) && wpType == WorkpaperType.UndownloadedTemplate;
                        if (isWorkpaper)
                            return true;
                    }
                }
                return false;
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }

        /// <summary>
        /// Reads any row, whatever its type. IsValid is true whenever WPType parses, even for types
        /// ReadAll would skip. It is false for blank or unknown types, and the properties are still
        /// read.
        /// </summary>
        public WorkpaperRecord ReadFromRow(int rowNo, bool disposeOnceDone = false)
        {
            try
            {
                var columnInfo = Sheet.GetColumnInfo();
                var record = ReadObjectProperties(columnInfo, rowNo);
                record.ExcelRow = rowNo;
                var type = columnInfo.GetColumnValueString("WPType", Sheet, rowNo);

                if (Enum.TryParse(type, true, out WorkpaperType _))
                    record.IsValid = true;
                else
                    record.IsValid = false;
                return record;
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }

        // Create
        public override void Create(WorkpaperRecord record, bool disposeOnceDone = false) => new NotImplementedException("Cannot create a Workpaper Record without specifying insert row");

        /// <summary>
        /// Uses row 2 as the template row.
        /// </summary>
        public void Create(WorkpaperRecord record, int insertRowNo, bool disposeOnceDone) => Create(record, insertRowNo, 2, disposeOnceDone);
        /// <summary>
        /// Always inserts at row 2, using row 2 as the template.
        /// </summary>
        public void Create(WorkpaperRecord record, string section, bool disposeOnceDone)
        {
            var columnInfo = Sheet.GetColumnInfo();
            var insertRowNo = 2;
            Create(record, insertRowNo, 2, disposeOnceDone);
        }
        /// <summary>
        /// Order matters. The row is inserted first, then the template is copied into it, then the
        /// status is decided, the properties are written and the log entry is added. Writing before
        /// the paste would let the copied formulas overwrite the record's values.
        /// </summary>
        public void Create(WorkpaperRecord record, int insertRowNo, int? templateRow = 2, bool disposeOnceDone = false)
        {
            var columnInfo = Sheet.GetColumnInfo();
            // A using declaration, so the UI stays paused until the method returns.
            using var uiPause = new ExcelUiPauser().Pause();
                LogBootstrapper.AddThreadDetails(Serilog.Log.Logger).Debug("Creating workpaper record {WorkpaperRecord} in {insertRowNo}, using row {templateRow} template.", record, insertRowNo, templateRow);

            try
            {
                Range? insertLocation = null;
                var sheetRows = Sheet.Rows;
                try
                {
                    insertLocation = sheetRows[insertRowNo] as Range;
                    // Inserting shifts the row at insertRowNo and every row below it down by one.
                    insertLocation.EntireRow.Insert();
                }
                finally
                {
                    // Releases each COM reference in finally, so Excel objects are freed even if
                    // the insert fails.
                    ComHelper.ReleaseCom(ref sheetRows);
                    ComHelper.ReleaseCom(ref insertLocation);
                }

                Range? templateRowRange = null;
                Range? templateRowRangeEntire = null;
                Range? targetRowRange = null;

                sheetRows = Sheet.Rows;
                try
                {
                    // If the template sat at or below the insert point, it moved down one.
                    // Inserting at 2 with template 2 reads row 3, while inserting at 5 with
                    // template 2 reads row 2.
                    templateRowRange = sheetRows[templateRow >= insertRowNo ? templateRow + 1 : templateRow] as Range;
                    targetRowRange = sheetRows[insertRowNo] as Range;

                    if (templateRowRange is not null)
                        templateRowRangeEntire = templateRowRange.EntireRow;

                    if (targetRowRange is not null && templateRowRangeEntire is not null)
                    {
                        templateRowRangeEntire.Copy();
                        // Pastes formulas and number formats but not values. The row is then
                        // unhidden in case the template row was hidden.
                        targetRowRange.PasteSpecial(XlPasteType.xlPasteFormulasAndNumberFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone);
                        targetRowRange.Hidden = false;
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref sheetRows);
                    ComHelper.ReleaseCom(ref templateRowRange);
                    ComHelper.ReleaseCom(ref templateRowRangeEntire);
                    ComHelper.ReleaseCom(ref targetRowRange);
                }

                // A LinkSheet takes its status from the "Tm_Status" range on the sheet with the
                // record's Ref. Any failure leaves Status as it was.
                if (record.WPType == WorkpaperType.LinkSheet)
                {
                    Worksheet? ws = null;
                    try
                    {
                        ws = SheetUtils.GetSheetFromId(Workbook, record.Ref);
                        record.Status = ws.GetRangeValue("Tm_Status");
                    }
                    catch { }
                    finally { ComHelper.ReleaseCom(ref ws); }
                }
                else if (record.WPType != WorkpaperType.UndownloadedTemplate)
                {
                    try
                    {
                        // Status is changed only when the workbook's "StatusDescriptions" range
                        // reads exactly "Select Status"; read errors are ignored.
                        var statusDescriptions = Workbook.GetRangeValue("StatusDescriptions");
                        if (statusDescriptions == "Select Status")
                            record.Status = statusDescriptions;
                    }
                    catch
                    { }
                }

                WriteObjectProperties(record, columnInfo, insertRowNo);

                // Logs the creation with the current user and local time. The log's repository is
                // opened on the same workbook, and the caller's disposeOnceDone is passed along to
                // it.
                var log = new StatusLog { WorkpaperType = record.WPType, UniqueRef = record.UniqueRef, UpdatedBy = Utils.Username(), UpdatedTime = DateTime.Now, LogType = LogType.Created };
                new StatusLogRepository(Workbook).Create(log, disposeOnceDone);
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }

        // Update
        public bool Update(WorkpaperRecord record, int rowNo)
        {

            // Writes straight over the given row without checking what is there, so the result is
            // always true.
            var columnInfo = Sheet.GetColumnInfo();
            using (var uiPause = new ExcelUiPauser().Pause())
            {
                WriteObjectProperties(record, columnInfo, rowNo);
            }
            return true;
        }

        public bool Update(WorkpaperRecord record)
        {
            // An ExcelRow of 0 marks a record that was not read from the sheet, so there is no row
            // to write.
            if (record.ExcelRow == 0) 
                return false;

            return Update(record, record.ExcelRow);
        }

        public void Delete(WorkpaperRecord record) => new NotImplementedException();
        /// <summary>
        /// Reads the record and every record before deleting the row, because the row's contents
        /// are gone afterwards. The cache entry is removed, and for Worksheet, ExternalSheet and
        /// LinkSheet records the backing sheet is then dealt with.
        /// </summary>
        public async Task Delete(int rowNo, bool disposeOnceDone = false, bool confirmationPrompt = true)
        {
            try
            {
                // Anything but Yes leaves the sheet untouched.
                if (confirmationPrompt && MessageBox.Show("Are you sure you want to delete this workpaper? Please note, any associated worksheets will be deleted.", "Delete Workpaper", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            
                var deletingRecord = ReadFromRow(rowNo);
                // Read before the delete, so the count below still includes the record being
                // removed.
                var tempRecords = ReadAll();
            
                Range? row = null;
                try
                {
                    // Moves the active cell down one row before the row is deleted.
                    AddinModule.CurrentInstance.ExcelApp.ActiveCell.Offset[1, 0].Select();
                    row = Sheet.Rows[rowNo] as Range;
                    row.EntireRow.Delete();
                }
                finally
                {
                    ComHelper.ReleaseCom(ref row);
                }

                AppState.RemoveFromRecFieldCache(deletingRecord);

                if (deletingRecord.WPType == WorkpaperType.Worksheet
                    || deletingRecord.WPType == WorkpaperType.ExternalSheet
                    || deletingRecord.WPType == WorkpaperType.LinkSheet)
                {

                    Workbook? wb = null;
                    Worksheet? targetWorksheet = null;
                    try
                    {
                        wb = Sheet.Parent as Workbook;

                        targetWorksheet = SheetUtils.GetSheetFromId(wb, deletingRecord.Ref);
                        // If we've got no other records based on the worksheet, delete the worksheet.
                        if (tempRecords.Count(r => r.Ref == deletingRecord.Ref) == 1)
                        {
                            if (targetWorksheet != null)
                            {
                                // Excel's confirmation dialog for deleting a sheet is switched off
                                // around the delete. The Index and Home sheets are never deleted.
                                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = false;
                                if (targetWorksheet.Name != "Index" && targetWorksheet.Name != "Home")
                                    targetWorksheet.Delete();
                                AddinModule.CurrentInstance.ExcelApp.DisplayAlerts = true;

                            }
                            // Named ranges are reloaded because the workbook's sheets may have
                            // changed.
                            AppState.LoadNamedRangesForWorkbook(wb);
                        }
                        else
                        {
                            targetWorksheet = SheetUtils.GetSheetFromId(wb, deletingRecord.Ref);
                        
                            WorkpaperSelectionResult? result = new WorkpaperSelectionResult(null, false);
                        
                            var tries = 0;
                            // Checks up to three times with 300 ms waits between checks, so about
                            // 600 ms in all. If the list is still empty, it throws.
                            while (!AppState.TemplatesHouse.Worksheets.Any())
                            {
                                if (tries >= 2) throw new Exception("Unable to load the template, please try again.");
                                tries++;
                                await Task.Delay(TimeSpan.FromMilliseconds(300));
                            }
                        
                            // The template must match the record's Template id; if there is none,
                            // deletion stops with an error after the row is already gone.
                            WorkpaperTemplateDetailed template = AppState.TemplatesHouse.Worksheets
                                .FirstOrDefault(t => t.TemplateId == deletingRecord.Template) ?? throw new Exception("This template is not currently available to you.");

                            result.TemplateDetailedWorkpaper = template;
                            result.WorkpaperRecord = deletingRecord;
                            // Forced to Worksheet whatever the record's own type, before the
                            // removal commands run against the backing sheet using the record's
                            // SortId.
                            result.WorkpaperType = WorkpaperType.Worksheet;
                            await new CommandRunner(Sheet, targetWorksheet, AppState.GetWorkbookConfig(wb), Serilog.Log.Logger).RunRemovalCommands(result, deletingRecord.SortId);
                        }
                    }
                    finally
                    {
                        // Released in finally whichever branch ran or failed.
                        ComHelper.ReleaseCom(ref targetWorksheet);
                        ComHelper.ReleaseCom(ref wb);
                    }
                }
            }
            finally
            {
                if (disposeOnceDone) Dispose();
            }
        }

        /// <summary>
        /// Finds the sheet by the record's Ref in the index sheet's workbook. The caller gets the
        /// COM reference and must release it.
        /// </summary>
        public Worksheet? GetRelatedWorksheet(WorkpaperRecord record) => SheetUtils.GetSheetFromId(Sheet.Parent as Workbook, record.Ref);

        /// <summary>
        /// Returns the header text from row 1 of the target's column, which names the property
        /// edited there, or an empty string when that header cell is blank.
        /// </summary>
        public string PropertySelected(Range target)
        {
            Range? cells = null;
            Range? range = null;
            try
            {
                cells = Sheet.Cells;
                range = cells[1, target.Column] as Range;
                return range?.Value != null ? range.Value.ToString() : string.Empty;
            }
            finally
            {
                ComHelper.ReleaseCom(ref range);
                ComHelper.ReleaseCom(ref cells);
            }
        }
    }
}
