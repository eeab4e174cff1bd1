/*
 * Rolls a prior period's workpaper index forward into a destination workbook. The constructor
 * reads the import workbook's "Index" sheet and filters the records. DownloadTemplates must run
 * before Execute, because Execute looks up templates in Templates, which stays null until then.
 * Execute then walks each record: it builds a sheet from a fresh template and copies in last
 * period's ranges, or copies the old sheet whole. It inserts the record into the destination
 * Index, copies hyperlinks for link records, and returns a summary that is also put on the
 * clipboard. Excel COM objects are released in finally blocks as soon as each step is done with
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Import;
using Common = Workpapers.Next.Common;
using Model = Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.OpeningBalances
{
    public class OpeningBalancesMain
    {
        /// <summary>
        /// Service used to resolve which templates are available for the records and to download
        /// them.
        /// </summary>
        readonly Services _services;
        /// <summary>
        /// Taken from the add-in's current instance when the object is built; Execute changes
        /// screen updating, scroll bars and the status bar through it.
        /// </summary>
        private _Application _app = AddinModule.CurrentInstance.ExcelApp;

        /// <summary>
        /// Holds the filtered records as a materialised list, so the same record objects are
        /// counted, enumerated and changed in place by Execute.
        /// </summary>
        private IEnumerable<Model.WorkpaperRecord> ImportWorkpaperRecords { get; set; }
        /// <summary>
        /// Set only by DownloadTemplates; Execute matches each record's Template against CombinedId
        /// here.
        /// </summary>
        private IEnumerable<DownloadedWorkpapers> Templates { get; set; }
        private bool InProgress { get; set; }

        /// <summary>
        /// Passed wherever a COM call takes an optional argument that should be left at its
        /// default.
        /// </summary>
        internal object Missing = Type.Missing;

        public OpeningBalancesMain(Workbook importWorkbook)
        {
            _services = new Services();
            // The record list is built once here; later calls work on this same list.
            ImportWorkpaperRecords = GetImportWorkpaperRecords(importWorkbook);
        }

        public IEnumerable<Model.WorkpaperRecord> GetImportWorkpaperRecords(Workbook importWorkbook)
        {
            // Sends a usage event on every call, before any sheet is read.
            Reporting.UsageReporting.ReportAsync(new Reporting.RollOverOpeningBalancesEvent(Common.AppState.ProductNumber));
            Worksheet importIndexSheet = Common.SheetUtils.GetSheetFromName(importWorkbook, "Index");

            try
            {
                var repository = new Model.WorkpaperRecordRepository(importIndexSheet);
                // The filters below run over the records read from the import Index sheet.
                this.ImportWorkpaperRecords = repository.ReadAll(false);

                // In TrialBalance mode only roll-over records are kept. In every other mode,
                // records whose title contains "rates" in any letter case are dropped, while a
                // null title is kept. For example, "Council Rates" is dropped.
                if (Common.AppState.ApplicationType.Mode == Model.Mode.TrialBalance)
                {
                    ImportWorkpaperRecords = ImportWorkpaperRecords.Where(r => r.IsRollOver);
                }
                else //don't bring through any rates workpapers
                {
                    ImportWorkpaperRecords = ImportWorkpaperRecords.Where(r => r.Title == null || !r.Title.ToLower().Contains("rates"));
                }

                // Records using any of these template ids are never rolled forward.
                var templateExcludes = new[] { "O01", "O02", "O03" };
                ImportWorkpaperRecords = ImportWorkpaperRecords.Where(r => !templateExcludes.Contains(r.Template));

                // DE8024 - Rollover of New Zealand Companies Opening Balances
                var linkExcludes = new[] { "TR1", "MV1" };
                // Records whose Links value exactly equals one of these codes are dropped.
                ImportWorkpaperRecords = ImportWorkpaperRecords.Where(r => !linkExcludes.Contains(r.Links));
                
                // ToList runs the whole filter chain once, before the index sheet is released in
                // finally.
                return ImportWorkpaperRecords.ToList();
            }
            finally
            {
                // Runs even when reading fails, so the COM reference to the Index sheet is not
                // left open.
                if (importIndexSheet != null)
                {
                    Marshal.ReleaseComObject(importIndexSheet);
                }
            }
        }

        /// <summary>
        /// Download required worksheet templates
        /// </summary>
        public async Task DownloadTemplates(DateTime period, IProgress<double> progress)
        {
            // Progress is reported as a percentage: 5 before resolving, 10 before downloading, and
            // 100 at the end. The download service receives the same progress object for the steps
            // in between.
            progress.Report(5);
            IEnumerable<DownloadedWorkpapers> availableList = await _services.GetAvailableList(ImportWorkpaperRecords);
            var list = availableList.ToList();
            // Logs each template resolved as available, with its old and new id.
            list.ForEach(a => Serilog.Log.Information(string.Format("Available List: [{0}] {1}", a.OldId, a.Id)));

            progress.Report(10);
            IEnumerable<DownloadedWorkpapers> downloadedListList = await _services.DownloadListAsync(list, period, progress);
            // Only templates that were actually downloaded can be matched in Execute; any other
            // record falls back to a whole-sheet copy.
            Templates = downloadedListList;
            Templates.ToList().ForEach(t => Serilog.Log.Information(string.Format("Downloaded List: [{0}] {1}", t.CombinedId, t.Path)));
            progress.Report(100);
        }

        /// <summary>
        /// Returns a message instead of throwing for anything that fails inside its try block.
        /// Per-record problems are gathered in sbErrors and importing goes on, while any other
        /// exception stops the loop and returns a failure message.
        /// </summary>
        public string Execute(Workbook importWorkbook, Workbook destinationWorkbook, IProgress<double> progress)
        {
            var sbErrors = new StringBuilder();

            // Turn off screen updates on current instance and especially don't open files on the main workbook
            importWorkbook.Windows[1].Visible = false;
            this._app.ScreenUpdating = false;
            this._app.DisplayScrollBars = false;

            // The import workbook's version is needed to find last period's sheets by id and to
            // copy their ranges.
            var version = Common.SheetUtils.GetVersion(importWorkbook);

            Worksheet importIndexSheet = Common.SheetUtils.GetSheetFromName(importWorkbook, "Index");
            Worksheet destIndexSheet = Common.SheetUtils.GetSheetFromName(destinationWorkbook, "Index");

            var repository = new Model.WorkpaperRecordRepository(importIndexSheet);
            var repositoryDest = new Model.WorkpaperRecordRepository(destIndexSheet);

            // Column layouts are read from each sheet so the Links column can be found later by
            // name.
            var importColList = Common.RangeUtils.GetColumnInfo(importIndexSheet);
            var destColList = Common.RangeUtils.GetColumnInfo(destIndexSheet);
            // Remembers whether the destination Index was protected, so finally can protect it
            // again after it is unprotected here.
            bool protected2 = destIndexSheet.ProtectContents;
            destIndexSheet.Unprotect(Missing);

            Range trialbalanceTargetRow = null;

            try
            {
                // These two status messages are overwritten at once; only the later ones stay
                // visible for long.
                this._app.StatusBar = "Get List of workpapers from the import worksheet";

                this._app.StatusBar = "Initialise key variables";
                var sheetList = new List<SheetElements>();

                int tbTargetRow = 0;
                if (Common.AppState.ApplicationType.Mode == Model.Mode.TrialBalance)
                {
                    trialbalanceTargetRow = Common.RangeUtils.GetNamedRange(destinationWorkbook, "TrialBalance");
                    // Points at the second-to-last row of the "TrialBalance" named range. For
                    // example, a range starting at row 10 with 5 rows gives 10 + 5 - 2 = 13.
                    tbTargetRow = trialbalanceTargetRow.Row + trialbalanceTargetRow.Rows.Count - 2;
                }

                this._app.StatusBar = "Importing Opening Balances";
                // Progress fraction; only records that have a Section advance the numerator.
                var numerator = 1;
                int denominator = ImportWorkpaperRecords.Count();
                foreach (var record in ImportWorkpaperRecords)
                {
                    //Set record as not unread
                    record.HasChat = false;
                    // The rolled-forward record starts with no chat flags.
                    record.HasUnreadChat = false;

                    // Keeps last period's sheet id, because record.Ref is overwritten with the new
                    // sheet's id further down.
                    string originalRef = record.Ref;
                    // Holds template commands that must wait until the record's row exists in the
                    // destination Index.
                    Action backupAction = null;

                    //check if it is a sheet, not a link
                    if (Model.ReferenceTypeMethods.GetRefFromType(record.WPType) == Model.ReferenceType.Worksheet)
                    {
                        //Check we haven't already imported this sheet. If we have, then relink the record to the new ref.
                        if (sheetList.Any(e => e.ExistingSheetId == record.Ref))
                        {
                            // Several records can point to one sheet. If two records share Ref
                            // "A", the first imports the sheet, and the second is relinked to that
                            // sheet's new id instead of importing it again.
                            record.Ref = sheetList.FirstOrDefault(e => e.ExistingSheetId == originalRef).newSheetId;
                        }
                        else
                        {
                            this._app.StatusBar = "Importing Worksheet Template " + record.Title;
                            // Matched by CombinedId; a missing match leads to copying the old
                            // sheet whole.
                            var template = Templates.FirstOrDefault(t => t.CombinedId == record.Template);

                            Worksheet importedSheet = null;

                            if (template != null)
                            {
                                // Anchored at cell A1 of the destination Index; it carries the
                                // record and its template into the import.
                                var selectionResult = new Model.WorkpaperSelectionResult(destIndexSheet.Cells[1, 1] as Range)
                                    {
                                        WorkpaperRecord = record,
                                        TemplateDetailedWorkpaper = Model.WorkpaperTemplateDetailed.Cast(template.Template)
                                    };

                                try
                                {
                                    // If this throws, importedSheet stays null and the error is
                                    // recorded; the record is still inserted further down.
                                    importedSheet = ImportService.Import(selectionResult, template.Path, out _);
                                    // Captures importedSheet and is run only after the hyperlink
                                    // step for this record.
                                    backupAction = () =>
                                    {
                                        ImportService.RunCommands(selectionResult, importedSheet);
                                    };
                                }
                                catch(Exception ex)
                                {
                                    sbErrors.Append(string.Format("Failed to import the {0} workpaper. {1}.\n", record.Title ?? record.Notes, ex.Message));
                                }
                                var rangeErrors = new LogBuilder(string.Empty, string.Empty);
                                // Copies last period's ranges, found through originalRef and
                                // version, into the new sheet; problems are added to the summary.
                                AutoInserts.AutoInsertUtils.CopyRanges(importedSheet, importWorkbook, originalRef, version, rangeErrors, record);
                                sbErrors.Append(rangeErrors.GetLogMessage());
                            }
                            else
                            {
                                // The message is written only when the record named a template;
                                // records without one are copied silently.
                                if (!string.IsNullOrEmpty(record.Template))
                                {
                                    sbErrors.Append("Unable to locate active template for [" + record.Title + "], Id: " + record.Template + ". Copying previous worksheet over in its entirety instead.\n");
                                }
                                // Last period's sheet is found by its id and the workbook version.
                                Worksheet oldSheet = Common.SheetUtils.GetSheetFromId(importWorkbook, record.Ref, version);
                                if(oldSheet != null)
                                {
                                    importedSheet = ImportService.CopyWorksheetFromAnotherWorkbook(destinationWorkbook, oldSheet);
                                }
                                else
                                {
                                    sbErrors.Append("Unable to locate last years Excel worksheet for [" + record.Title + "], reference: " + record.Ref + ", no sheet imported.\n");
                                }

                            }

                            if (importedSheet != null)
                            {
                                // From here on the record points at the new sheet, and sheetList
                                // lets later records that share the old id reuse it.
                                record.Ref = Common.SheetUtils.GetSheetId(importedSheet);
                                sheetList.Add(new SheetElements
                                    {
                                        ExistingSheetId = originalRef,
                                        newSheetId = record.Ref
                                    });
                            }
                        }
                    }

                    // Records without a Section are never inserted and do not advance progress,
                    // even if a sheet was imported for them.
                    this._app.StatusBar = "Inserting record " + record.Title;

                    // Only insert it if it's not a trial balance item, or if it's a trial balance item and it's selected to copy over
                    if (record.Section != null)
                    {
                        // The new Links value is the section followed by a number generated from
                        // the destination Index. The hyperlink step below searches for this exact
                        // value.
                        record.Links = record.Section + Common.Utils.GenerateNewSectionNumber(destIndexSheet, record.Section);

                        //Regenerate Ref if it's a standalone workpaper
                        if (Model.ReferenceTypeMethods.GetRefFromType(record.WPType) == Model.ReferenceType.Standalone)
                        {
                            // Standalone workpapers get a fresh GUID, so they do not share a
                            // reference with last period's record.
                            record.Ref = Guid.NewGuid() + "";
                        }

                        //5.4.12 - DE6595: Wipe the status details (record is being rolled forward)
                        record.StatusUpdatedBy = null;
                        record.Status = null;
                        record.StatusChangeDate = null;

                        if (Common.AppState.ApplicationType.Mode == Model.Mode.Index)
                        {
                            int findLastRowInSection = AutoInserts.AutoInsertUtils.findLastRowInSection(record.Section, destIndexSheet);
                            // A section that is not found throws, which ends the import with a
                            // failure message.
                            if (findLastRowInSection > 0)
                            {
                                // The record is inserted only when a positive last row is returned
                                // for its section.
                                repositoryDest.Create(record, findLastRowInSection);
                            }
                        }
                        else if (Common.AppState.ApplicationType.Mode == Model.Mode.TrialBalance)
                        {
                            //This is a lead sheet item. We need the section logic to be different
                            //if it is part of the trialbalance or not
                            if (!record.IsTrialBalanceItem)
                            {
                                record.Mode = "AddA"; //Bug Fix 3886.
                                // Non trial balance items are inserted at the section's last row,
                                // as in Index mode.
                                repositoryDest.Create(record, AutoInserts.AutoInsertUtils.findLastRowInSection(record.Section, destIndexSheet));
                            }
                            else
                            {
                                // Trial balance items go to tbTargetRow instead of the end of
                                // their section.
                                repositoryDest.Create(record, tbTargetRow, 3);
                            }

                            // Advances for every record inserted in TrialBalance mode, whether or
                            // not it is a trial balance item.
                            tbTargetRow++;
                        }

                        //There is a problem with links on workpapers...
                        //for some reason when resaving the record in the destination sheet, if the link
                        //has a sub ref to it, e.g. the sales link (%YourLinkDataSetFileName%Beer.xml#RevSales)
                        //sometimes it will not make the #RevSales ref, and so it will drop the hyperlink all together.
                        //This is a massive bug, and the cause of numerous bugfixes. 
                        //Hopefully this will be solved for the large part by this bit of code here
                        if(record.WPType == Common.WorkpaperType.Link || record.WPType == Common.WorkpaperType.SmartLink)
                        {
                            Range sourceRange = null, destRange = null;
                            Font destFont = null, sourceFont = null;
                            try
                            {
                                // The source cell is addressed by the record's row in last year's
                                // sheet, and the destination cell by the row holding the new link
                                // in the destination. The "Links" column is looked up separately
                                // in each sheet because the column layout can differ.
                                sourceRange =
                                        importIndexSheet.Cells[record.ExcelRow,
                                                              Common.RangeUtils.GetColumnInt(importColList, "Links").Value]
                                        as Range;
                                Range destLinksColumn =
                                    destIndexSheet.Columns[Common.RangeUtils.GetColumnInt(destColList, "Links").Value]
                                    as Range;
                                // Finds the first cell in the destination Links column whose whole
                                // value equals the new Links. The column object is released right
                                // after the search.
                                destRange = destLinksColumn.Find(record.Links, Missing, XlFindLookIn.xlValues, XlLookAt.xlWhole, Missing, XlSearchDirection.xlNext, false);
                                Marshal.ReleaseComObject(destLinksColumn);

                                // If either cell is missing, nothing is copied and no error is
                                // recorded.
                                if (sourceRange != null && destRange != null)
                                {
                                    foreach (Hyperlink h in sourceRange.Hyperlinks)
                                    {
                                        // Each source hyperlink is added to the destination cell.
                                        // A null SubAddress or ScreenTip is passed as Missing, so
                                        // the argument is left out.
                                        destIndexSheet.Hyperlinks.Add(destRange, h.Address, h.SubAddress ?? Missing, h.ScreenTip ?? Missing);
                                    }
                                    destRange.WrapText = true;
                                    destFont = destRange.Font;
                                    sourceFont = sourceRange.Font;
                                    // Copies the font look of the source cell so the link appears
                                    // as it did last period.
                                    destFont.Color = sourceFont.Color;
                                    destFont.Underline = sourceFont.Underline;
                                    destFont.Bold = sourceFont.Bold;
                                    destFont.Italic = sourceFont.Italic;
                                }
                            }
                            catch
                            {
                                // Any failure in copying is reported for this record alone, and
                                // the loop carries on.
                                sbErrors.Append("Unable to copy the hyperlink over for " + record.Title + ". \n");
                            }
                            finally
                            {
                                // Font and range objects are released whether or not the copy
                                // succeeded.
                                if(destFont != null) 
                                    Marshal.ReleaseComObject(destFont);
                                if(sourceFont != null)
                                    Marshal.ReleaseComObject(sourceFont);
                                if (sourceRange != null) Marshal.ReleaseComObject(sourceRange);
                                if (destRange != null) Marshal.ReleaseComObject(destRange);
                            }
                        }
                        
                        //Check if it is an imported CS1 or MV1 worksheet and if it is perform any commands that have
                        //not been done automatically
                        if(backupAction != null)
                        {
                            // Runs the template's commands now that the record's Index row and
                            // link are in place.
                            backupAction();
                        }

                        // For example, with 4 records that all have a Section, the second one
                        // reports 2/4*100 = 50.
                        progress.Report(((double) numerator/(double) denominator)*100);
                        numerator++;
                    }
                }
                
                // Runs once, after all records are inserted.
                AutoInserts.AutoInsertUtils.ReorderTrialBalance(destinationWorkbook, destIndexSheet);

                //Warnings to the user
                string result = null;
                // An empty error log means every record went through without a reported problem.
                if (sbErrors.ToString() == String.Empty)
                {
                    result = "Successfully imported all worksheets";
                }
                else
                {
                    sbErrors.Insert(0, "Successfully imported worksheets, but with the following errors\\issues:\n\n");
                    result = sbErrors.ToString();
                }
                // The summary is also placed on the clipboard, so the user can paste the full list
                // of issues.
                System.Windows.Forms.Clipboard.SetText(result);

                return result;
            }
            catch (Exception ex)
            {
                // Records already inserted before the exception stay in the destination workbook;
                // nothing here undoes them.
                return "Failed to import worksheets, " + ex.Message;
            }
            finally
            {
                // Restores screen updating and scroll bars on both success and failure.
                this.InProgress = false;
                this._app.ScreenUpdating = true;
                this._app.DisplayScrollBars = true;

                if (trialbalanceTargetRow != null)
                    Marshal.ReleaseComObject(trialbalanceTargetRow);

                if (importIndexSheet != null) Marshal.ReleaseComObject(importIndexSheet);
                if (destIndexSheet != null)
                {
                    // The sheet is protected again only if it was protected before Execute
                    // unprotected it.
                    if (protected2)
                        Common.SheetUtils.ProtectSheet(destIndexSheet, true);
                    // Leaves the destination Index as the active sheet before its COM reference is
                    // released.
                    destIndexSheet.Activate();
                    Marshal.ReleaseComObject(destIndexSheet);
                }

                // Both repositories are disposed after the sheets they read from have been
                // released.
                repository.Dispose();
                repositoryDest.Dispose();
            }
        }
    }
}
