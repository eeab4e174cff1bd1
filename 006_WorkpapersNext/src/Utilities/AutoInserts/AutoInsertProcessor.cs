/*
 * Inserts a batch of workpaper records into a destination workbook and, when a prior-year workbook
 * is supplied, rolls its data and home-page values forward. The constructor reads the destination
 * index sheet and trial balance accounts and, in opening balances mode, opens the import
 * workbook's repository and version. DownloadTemplates must run before Execute, because it is the
 * only place the downloaded template list is filled. Execute walks the records in order: it
 * creates or links each sheet, writes the index row, copies hyperlinks and then awaits any
 * deferred command action. Sheets inserted earlier in the same run are kept in a shared list so
 * later records can link to them instead of importing again. Dispose releases the repositories and
 * the held COM sheet and workbook references.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Import;
using Workpapers.Next.Utilities.Reporting;

namespace Workpapers.Next.Utilities.AutoInserts
{
    public class AutoInsertProcessor : IDisposable
    {
        /// <summary>
        /// Excel application taken from the running add-in; Execute hides its scroll bars while
        /// inserting and restores them in its finally block.
        /// </summary>
        private readonly Microsoft.Office.Interop.Excel._Application _app = Workpapers.Next.AddinModule.CurrentInstance.ExcelApp;
        private readonly AutoInsertServices _services;
        private readonly Importers _importers;

        /// <summary>
        /// Records to process, in the order Execute walks them; each carries its insert mode,
        /// template and destination/import records.
        /// </summary>
        private readonly IReadOnlyCollection<AutoInserts.Model.AutoInsertRecord> _autoInsertRecords;
        /// <summary>
        /// Filled only by DownloadTemplates; template inserts look up their file here by template
        /// id.
        /// </summary>
        private List<AutoInserts.Model.DownloadedTemplate> _downloadedTemplates;
        /// <summary>
        /// Sheets created or linked during this run, searched by template id and by rolled-over
        /// reference so later records can reuse them.
        /// </summary>
        private readonly List<AutoInserts.Model.InsertedSheet> _insertedSheets = new List<AutoInserts.Model.InsertedSheet>();

        private readonly WorkpaperRecordRepository _destinationRepository;
        private Worksheet _destinationIndex;
        private Workbook _destinationWorkbook;
        private readonly WorkbookConfig _destinationConfig;
        /// <summary>
        /// Trial balance accounts read from the index before any insert, so their Commands reflect
        /// the workbook's starting state and can be copied onto new records by sort id.
        /// </summary>
        private readonly List<WorkpaperRecord> _startingTrialBalanceRecords;

        /// <summary>
        /// These import fields are set only when an import workbook is passed; otherwise the mode
        /// flag stays false and the rest stay null.
        /// </summary>
        private readonly bool _openingBalanceMode;
        private readonly WorkpaperRecordRepository _importRepository;
        private Worksheet _importIndex;
        private readonly Version _importVersion;

        private readonly WorkpaperItemService _workpaperItemService;

        /// <summary>
        /// Builds the services and repositories up front; importWorkbook being non-null is the sole
        /// switch into opening balances mode.
        /// </summary>
        public AutoInsertProcessor(List<Workpapers.Next.Utilities.AutoInserts.Model.AutoInsertRecord> autoInsertRecords, Workbook destinationWorkbook, Workbook? importWorkbook = null)
        {
            this._services = new AutoInserts.AutoInsertServices();
            this._importers = new Importers();
            this._workpaperItemService = new WorkpaperItemService();

            this._autoInsertRecords = autoInsertRecords;

            this._destinationRepository = new WorkpaperRecordRepository(destinationWorkbook);
            // Both the destination and import workbooks are expected to contain a sheet named
            // "Index".
            this._destinationIndex = SheetUtils.GetSheetFromName(destinationWorkbook, "Index");
            this._destinationWorkbook = destinationWorkbook;
            this._destinationConfig = AppState.GetWorkbookConfig(destinationWorkbook);
            // A second repository is built over the index sheet rather than the workbook to read
            // the trial balance accounts.
            this._startingTrialBalanceRecords = new WorkpaperRecordRepository(this._destinationIndex).ReadAllTrialBalanceAccounts();

            //If there is a importWorkbook, then we're in opening balances mode
            if (importWorkbook != null)
            {
                this._openingBalanceMode = true;
                this._importRepository = new WorkpaperRecordRepository(importWorkbook);
                this._importIndex = SheetUtils.GetSheetFromName(importWorkbook, "Index");
                this._importVersion = SheetUtils.GetVersion(this._importRepository.GetWorkbook());
            }
        }
        
        /// <summary>
        /// Collects the distinct template ids of records that have a template, so each template
        /// file is downloaded once even if several records share it.
        /// </summary>
        public async Task DownloadTemplates(DateTime period, IProgress<double> progress)
        {
            //download the template XLSX files
            progress.Report(5);
            var listIdsToDownload = this._autoInsertRecords.Where(r => r.Template != null)
                                                           .Select(r => r.Template.Id)
                                                           .Distinct()
                                                           .ToList();
            var downloadedFiles = (await this._services.DownloadListAsync(listIdsToDownload, period, progress)).ToList();
            downloadedFiles.ForEach(t => Log.Debug("Downloaded List: [{Id}] {Path}", t.Id, t.Path));
            progress.Report(100);
            this._downloadedTemplates = downloadedFiles;
        }
        
        public async Task<string> Execute(IProgress<double> progress)
        {
            // Collects per-record errors; the first text is returned when nothing was added, the
            // second heads the listed errors.
            var errorLog = new LogBuilder("Successfully imported all worksheets", "Successfully imported worksheets, but with the following errors/issues:");
            this._app.DisplayScrollBars = false;
            // Protection state is captured before unprotecting so the finally block re-protects
            // the index only if it was protected on entry.
            var destinationProtected = this._destinationIndex.ProtectContents;
            this._destinationIndex.Unprotect();
            try
            {
                int? importLinkColumn = null;
                int? destinationLinkColumn = null;
                if (this._openingBalanceMode)
                {
                    // Both index sheets must have a "Links" column in opening balances mode,
                    // because hyperlinks are copied cell to cell between them.
                    importLinkColumn = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(this._importIndex), "Links");
                    destinationLinkColumn = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(this._destinationIndex), "Links");
                    if (!importLinkColumn.HasValue || !destinationLinkColumn.HasValue)
                    {
                        throw new ArgumentException("Unable to find the links column in both the import and destination index sheets.");
                    }

                    await UsageReporting.ReportAsync(new RollOverOpeningBalancesEvent(AppState.ProductNumber));

                    AppState.SetStatusBar("Copy home page values");
                    // Home page values are copied before any sheet is inserted.
                    this.CopyHomePage();
                }

                AppState.SetStatusBar("Importing Worksheets");
                // In trial balance mode this is the row where the next trial balance item goes; it
                // stays 0 otherwise.
                int tbInsertRow = AppState.ApplicationType.Mode == Mode.TrialBalance
                                                ? GetTrialBalanceStartingRow(this._destinationRepository.GetWorkbook()) 
                                                : 0;

                var progressCounter = 0;
                // Held as a double so the percentage division is not integer division; for 3
                // records the reports are 33.3, 66.7 and 100.
                var totalRecords = Convert.ToDouble(this._autoInsertRecords.Count);
                Log.Verbose("Starting insert of {NumberOfTemplatesToInsert} templates.", totalRecords);
                foreach (var record in this._autoInsertRecords)
                {
                    try
                    {
                        // Records flagged as Error are thrown here so they land in the per-record
                        // catch, get logged and are skipped without stopping the batch.
                        if (record.InsertMode == AutoInserts.Model.AutoInsertMode.Error)
                        {
                            throw new Exception("There is an error with the setup for the record " + record.DestinationRecord.VisibleTitle + ", unable to insert.");
                        }
                        //each CreateOrLinkToSheet method performs a different function in terms of linking or import sheet depending on the user config/person method of selection
                        Func<Task>? afterImportAction = null;
                        // May fill afterImportAction with deferred command work; it is awaited
                        // only after the index row and hyperlinks are written.
                        CreateOrLinkToSheet(record, errorLog, ref afterImportAction);

                        //creates the worksheet record in the index sheet with all of the required width settings, colour formatting etc.
                        if (CreateRecordInIndex(record, tbInsertRow, errorLog))
                        {
                            // Each successful index insertion moves the trial balance insert row
                            // down by one so the next item goes below the last.
                            tbInsertRow++;
                        }
                        if (this._openingBalanceMode)
                        {
                            // Only reached in opening balances mode, where both link columns were
                            // confirmed above, so the Value reads cannot be null.
                            CopyHyperlinksFromRecord(record, destinationLinkColumn.Value, importLinkColumn.Value, errorLog);
                        }

                        if (afterImportAction != null)
                        {
                            await afterImportAction();
                        }

                        progressCounter++;
                        progress.Report((progressCounter / totalRecords) * 100.0);
                        // A short yield between records, letting the progress report and UI update
                        // before the next insert.
                        await Task.Delay(10);
                        Log.Verbose("Inserted {NumberOfInsertedTemplates}/{NumberOfTemplatesToInsert} suggested workpapers.", progressCounter, totalRecords);
                    }
                    catch (Exception ex)
                    {
                        // Any failure for one record is recorded and the loop carries on with the
                        // next record.
                        errorLog.AddError($"Error inserting record {record.DestinationRecord.VisibleTitle}. {ex.GetBestMessage()}");
                    }
                }

                //re-sets the order number and trial balance heading colours on the trial balance
                AutoInsertUtils.ReorderTrialBalance(this._destinationRepository.GetWorkbook(), this._destinationIndex);

                if (this._openingBalanceMode)
                {
                    // Rollover of workpaper items and named-range cleanup happen once, after every
                    // record has been inserted.
                    await this.RolloverWorkpaperItems(this._autoInsertRecords);
                    if (this._importRepository.GetWorkbook().Worksheets.Count > 1)
                    {
                        // Removes destination named ranges tied to the import workbook's name,
                        // which copying sheets across can bring along.
                        ImportService.PurgeNamedRangesByWorkbook(this._destinationRepository.GetWorkbook(), this._importRepository.GetWorkbook().Name);
                    }
                }

                // Reloads the destination's named ranges so the application sees those added by
                // the inserts.
                AppState.LoadNamedRangesForWorkbook(this._destinationRepository.GetWorkbook());                

                return errorLog.GetLogMessage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to import worksheets.");
                // A failure outside the per-record loop, such as a missing Links column, ends the
                // run and is returned as a message rather than thrown.
                return "Failed to import worksheets. " + ex.Message;
            }
            finally
            {
                this._app.DisplayScrollBars = true;
                AppState.ClearStatusBar();
                // Cleanup re-protects the index only if it was protected on entry, then activates
                // it so the user lands on the index.
                if (this._destinationIndex != null)
                {
                    if(destinationProtected)
                    {
                        SheetUtils.ProtectSheet(this._destinationIndex, true);
                    }
                    this._destinationIndex.Activate();
                }
            }
        }

        /// <summary>
        /// This method determines what type of sheet insert is required, and either runs the insert, or populates its actions in <paramref name="afterImportAction"/> 
        /// to continue past the Async await
        /// </summary>
        /// <param name="record">The workpaper record of the sheet to link/insert</param>
        /// <param name="errorLog">The error log that will be displayed to the user</param>
        /// <param name="afterImportAction">The actions that will be performed after the async (resulting Task) is completed</param>
        private void CreateOrLinkToSheet(AutoInserts.Model.AutoInsertRecord record, LogBuilder errorLog, ref Func<Task>? afterImportAction)
        {
            // In opening balances mode a rolled-over record whose prior-year sheet was already
            // brought in by an earlier record links to that sheet instead of inserting a second
            // copy.
            if (this._openingBalanceMode && record.IsRollOver)
            {
                //This is for when theres multiple sheets of the same type in opening balance mode, so the sheet with all the data is copied over rather than the template 
                var matchingOpeningBalanceSheet = this._insertedSheets.FirstOrDefault(s => s.RolledOverReference == record.ImportRecord.Ref);
                if (matchingOpeningBalanceSheet != null)
                {
                    this.LinkTemplate(matchingOpeningBalanceSheet, record.DestinationRecord, errorLog, ref afterImportAction);
                    // The destination record points at the existing sheet, so both index rows
                    // refer to one worksheet.
                    record.DestinationRecord.Ref = matchingOpeningBalanceSheet.Reference;
                    return;
                }
            }

            //Figure out what kind of workbook doing the action on, and the associated sheets
            if (record.InsertMode == AutoInserts.Model.AutoInsertMode.RolloverIntoExistingSheet)
            {
                // Rolling into an existing sheet neither imports nor links, so no deferred action
                // is set.
                this.RolloverIntoExistingSheet(record, errorLog);
                return;
            }
            if (record.InsertMode == AutoInserts.Model.AutoInsertMode.InsertSheetFromTemplate)
            {
                // Depends on DownloadTemplates having run; a template id missing from the download
                // list takes the error path below.
                var template = this._downloadedTemplates.FirstOrDefault(t => t.Id == record.Template.Id);
                if (template == null)
                {
                    errorLog.AddError("Unable to locate the template for " + record.Template.DefaultTitle + ", copying sheet in its entirety instead.");
                    record.Template = null;
                }
                else
                {
                    // Prefers an already inserted sheet from the same template that still reports
                    // spare reconciliations, linking to it instead of importing the template
                    // again.
                    var insertedSheet = this._insertedSheets.FirstOrDefault(s => s.TemplateId == record.Template.Id && s.HasReconciliationsSpare);
                    if (insertedSheet != null)
                    {
                        this.LinkTemplate(insertedSheet, record.DestinationRecord, errorLog, ref afterImportAction);
                        record.DestinationRecord.Ref = insertedSheet.Reference;
                        if(!record.IsRollOver)
                        {
                            // Non-rollover records get a title built from the sheet's code and the
                            // template title, e.g. code "B2" and title "Bank" gives "B2 Bank"; an
                            // empty code gives just "Bank".
                            record.DestinationRecord.SetTitle(_destinationConfig.ApplicationType.Mode, 
                                (string.IsNullOrEmpty(insertedSheet.Code) ? string.Empty : insertedSheet.Code + " ") + record.Template.Title);
                        }
                    }
                    else
                    {
                        // Imports a new sheet from the downloaded file; the returned sheet id
                        // becomes the record's Ref and the code comes back through the out
                        // parameter.
                        record.DestinationRecord.Ref = ImportDownloadedTemplate(record, template, errorLog, ref afterImportAction, out string? code);
                        if (!record.IsRollOver)
                        {
                            record.DestinationRecord.SetTitle(_destinationConfig.ApplicationType.Mode,
                                (string.IsNullOrEmpty(code) ? string.Empty : code + " ") + record.Template.Title);
                        }
                        // Registers the new sheet with its template and the prior-year reference
                        // so later records can link or roll into it.
                        this._insertedSheets.Add(new AutoInserts.Model.InsertedSheet(template, record.DestinationRecord.Ref, code, record.ImportRecord?.Ref));
                    }
                }
            }
            // This is a separate if rather than an else, so a template insert whose template could
            // not be found (Template cleared above) falls through to copying the prior-year sheet.
            if (record.InsertMode == AutoInserts.Model.AutoInsertMode.CopySheetFromPriorYear)
            {
                record.DestinationRecord.Ref = this.CopyWorksheetFromOpeningBalancesWorkbook(record, errorLog);
                // Sheets copied from the prior year are registered with no template and no code.
                this._insertedSheets.Add(new AutoInserts.Model.InsertedSheet(template: null, record.DestinationRecord.Ref, code: null, record.ImportRecord?.Ref));
            }
        }

        private void RolloverIntoExistingSheet(AutoInserts.Model.AutoInsertRecord record, LogBuilder errorLog)
        {
            // The record's own Ref names a sheet already in the destination workbook, so the
            // destination record keeps that reference.
            record.DestinationRecord.Ref = record.Ref;
            Worksheet importSheet = null;
            try
            {
                Log.Verbose("Rolling over balances for record {WorksheetTemplateName}", record.DestinationRecord.VisibleTitle);
                // The target sheet is found in the destination workbook by id using the
                // destination's starter version.
                importSheet = SheetUtils.GetSheetFromId(this._destinationWorkbook, record.Ref, this._destinationConfig.StarterVersion);
                if (importSheet == null)
                {
                    throw new Exception("Unable to find sheet with Id of " + record.Ref);
                }

                // Copies prior-year values from the import workbook's sheet (found by the import
                // record's Ref and version) into the existing destination sheet.
                AutoInsertUtils.CopyRanges(importSheet, this._importRepository.GetWorkbook(), record.ImportRecord.Ref, this._importVersion, errorLog, record.DestinationRecord);
            }
            catch (Exception ex)
            {
                errorLog.AddError("Error rolling over prior balances from the previous worksheet for record " + record.DestinationRecord.VisibleTitle + ". " + ex.GetBestMessage());
            }
            finally
            {
                // The sheet's COM reference is released whether the copy succeeded or not.
                ComHelper.ReleaseCom(ref importSheet, "importSheet");
            }
        }

        private string? ImportDownloadedTemplate(AutoInserts.Model.AutoInsertRecord autoInsertRecord, 
                                                 AutoInserts.Model.DownloadedTemplate downloadedTemplate, 
                                                 LogBuilder errorLog, 
                                                 ref Func<Task>? afterImportAction,
                                                 out string? code)
        {
            var record = autoInsertRecord.DestinationRecord;
            record.Commands = this._startingTrialBalanceRecords.FirstOrDefault(r => r.SortId == record.SortId)?.Commands; //commands are used to add dynamic rows into the index sheet within an opening balances workbook
            AppState.SetStatusBar("Importing Worksheet Template " + record.VisibleTitle);
            Log.Verbose("Importing Worksheet Template {WorksheetTemplateName}", record.VisibleTitle);

            // The selection result is anchored at cell A1 of the destination index and carries the
            // record and the downloaded template's detail.
            var selectionResult = new WorkpaperSelectionResult(this._destinationIndex.Cells[1, 1] as Range)
            {
                WorkpaperRecord = record,
                TemplateDetailedWorkpaper = WorkpaperTemplateDetailed.Cast(downloadedTemplate.Template)
            };

            try
            {
                var importedSheet = ImportService.Import(selectionResult, downloadedTemplate.Path, out string? downloadedTemplateCode);
                // The command run and the release of importedSheet are deferred into this lambda,
                // which keeps the sheet alive until Execute awaits it after the index row exists.
                afterImportAction = async () =>
                {
                    try
                    {
                        await ImportService.RunCommands(selectionResult, importedSheet);
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref importedSheet, "importedSheet");
                    }
                };

                // A rolled-over record gets its prior-year values copied into the freshly imported
                // template sheet.
                if (this._openingBalanceMode && autoInsertRecord.IsRollOver)
                {
                    AutoInsertUtils.CopyRanges(importedSheet, this._importRepository.GetWorkbook(),
                                               autoInsertRecord.ImportRecord.Ref, this._importVersion,
                                               errorLog, autoInsertRecord.DestinationRecord);
                }

                UserActions.ShowHideRowsAndColumns(importedSheet);

                code = downloadedTemplateCode;
                // A null sheet from the import yields a null Ref instead of an id.
                return importedSheet == null ? null : SheetUtils.GetSheetId(importedSheet);
            }
            catch (Exception ex)
            {
                errorLog.AddError("Failed to import the " + (record.VisibleTitle ?? record.Notes) + " workpaper. " + ex.GetBestMessage() + ".");
                // On failure the Ref is null and the code is empty, and afterImportAction is left
                // as it was if the import itself threw.
                code = string.Empty;
                return null;
            }
        }

        private void LinkTemplate(AutoInserts.Model.InsertedSheet insertedSheet, 
                                  WorkpaperRecord record, LogBuilder errorLog, 
                                  ref Func<Task>? afterImportAction)
        {
            // Linking creates no sheet: it counts one more used reconciliation on the existing
            // sheet and defers the link commands against that sheet's reference.
            AppState.SetStatusBar("Linking Worksheet Template " + record.VisibleTitle);
            Log.Verbose("Linking Worksheet Template {WorksheetTemplateName}", record.VisibleTitle);
            var selectionResult = new WorkpaperSelectionResult(this._destinationIndex.Cells[1, 1] as Range)
            {
                WorkpaperRecord = record,
                TemplateDetailedWorkpaper = WorkpaperTemplateDetailed.Cast(insertedSheet.Template.Template)
            };
            insertedSheet.AddUsedReconciliation();
            afterImportAction = async () =>
            {
                // Runs after the record's index row is written, using the inserted sheet's
                // reference in the destination workbook.
                await LinkService.RunCommands(selectionResult, this._destinationRepository.GetWorkbook(), insertedSheet.Reference, false);
            };
        }

        /// <summary>
        /// Takes a worksheet from one specified workbook and copies it onto the end of the other specified workbook (used for OB rollovers)
        /// </summary>
        private string? CopyWorksheetFromOpeningBalancesWorkbook(AutoInserts.Model.AutoInsertRecord record, LogBuilder errorLog)
        {
            Worksheet sheetToImport = null;
            try
            {
                // The prior-year sheet is looked up by the import record's Ref using the import
                // workbook's version.
                sheetToImport = SheetUtils.GetSheetFromId(this._importRepository.GetWorkbook(), record.ImportRecord.Ref, this._importVersion);
                if (sheetToImport == null)
                {
                    // A missing prior-year sheet is logged and yields a null Ref, so no sheet is
                    // registered against a real reference.
                    errorLog.AddError("Unable to locate last years Excel worksheet for [" + record.ImportRecord.VisibleTitle + "], reference: " + record.ImportRecord.Ref + ", no sheet imported.");
                    return null;
                }
                else
                {
                    // Marked as rolled over before the copy, since the whole prior-year sheet is
                    // being brought across.
                    record.DestinationRecord.HasRolledOver = true;
                    var importedSheet = ImportService.CopyWorksheetFromAnotherWorkbook(this._destinationRepository.GetWorkbook(), sheetToImport);
                    return importedSheet == null ? null : SheetUtils.GetSheetId(importedSheet);
                }
            }
            finally
            {
                // Only the source sheet reference is released here; the copied sheet is used just
                // to read its id.
                ComHelper.ReleaseCom(ref sheetToImport, "sheetToImport");
            }
        }
        
        private async Task RolloverWorkpaperItems(IEnumerable<AutoInserts.Model.AutoInsertRecord> records)
        {
            // Both workbooks need a workpaper id for items to be rolled over; if either is missing
            // the step is skipped silently.
            var sourceWorkbookId = WorkpaperService.GetWorkpaperId(this._importRepository.GetWorkbook());
            var destinationWorkbookId = WorkpaperService.GetWorkpaperId(this._destinationWorkbook);
            if (!sourceWorkbookId.HasValue || !destinationWorkbookId.HasValue)
            {
                return;
            }

            //Rollover the data in the workpaper items
            var rolloverRecords = records.Where(r => r.IsRollOver);
            // Only records marked as rollovers have their workpaper items moved from the source id
            // to the destination id.
            await this._workpaperItemService.RolloverWorkpaperItems(rolloverRecords, sourceWorkbookId.Value, destinationWorkbookId.Value);

            //Re-update the work item cached values to the new rolled over values
            var itemCounts = await this._workpaperItemService.GetItemCountBySheet(destinationWorkbookId.Value);
            WorkpaperItemService.UpdateItemCountList(this._destinationWorkbook, itemCounts);
        }

        private void CopyHomePage()
        {
            AppState.SetStatusBar("Import Home Page Values");
            // Each named range listed here is copied by name from the import workbook to the
            // destination workbook, one call per name.
            var controlNames = new string[]
            {
                "Cl_Name", "Cl_Code", "Cl_ABNTFN", "Cl_EntityType", "Tax_DepreciationMethod", "Tax_SmallBusinessEntity", "Tax_AccountingMethod",
                "Cl_Contact", "Cl_Phone", "Cl_Email", "Cl_SoftwareType", "Cl_SoftwareVersion", "Cl_SoftwareLogin", "Cl_SoftwarePassword", 
                "Frequency", "Tax_GSTAccountingMethod",
                "Cl_Member1", "Cl_Member2", "Cl_Member3", "Cl_Member4", "Cl_Member5", "Cl_Member6", "Cl_Member7", "Cl_Member8",
                "Firm_Name", "Firm_Partner", "Firm_PartnerId"
            };
            foreach (string controlName in controlNames)
            {
                this._importers.CopyWorkbookNamedRange(controlName, this._importRepository.GetWorkbook(), this._destinationRepository.GetWorkbook());
            }
        }

        private int GetTrialBalanceStartingRow(Workbook workbook)
        {
            // Both Range references are released in finally even when the named range lookup
            // throws.
            Range tb = null;
            Range tbRows = null;
            try
            {
                var tbInsertRow = 0;
                if (AppState.ApplicationType.Mode == Mode.TrialBalance)
                {
                    tb = RangeUtils.GetNamedRange(workbook, "TrialBalance");
                    tbRows = tb.Rows;
                    // Points at the second-to-last row of the "TrialBalance" range, e.g. a range
                    // starting at row 10 with 5 rows gives 10 + 5 - 2 = 13.
                    tbInsertRow = tb.Row + tbRows.Count - 2;
                }
                return tbInsertRow;
            }
            finally
            {
                ComHelper.ReleaseCom(ref tb, "tb");
                ComHelper.ReleaseCom(ref tbRows, "tbRows");
            }
        }

        private bool CreateRecordInIndex(AutoInserts.Model.AutoInsertRecord autoInsertRecord, int tbInsertRow, LogBuilder errorLog)
        {
            // Records rolled into an existing sheet already have an index row unless they are
            // trial balance items, so nothing is created and false keeps the insert row unchanged.
            if (autoInsertRecord.InsertMode == AutoInserts.Model.AutoInsertMode.RolloverIntoExistingSheet && !autoInsertRecord.DestinationRecord.IsTrialBalanceItem)
            {
                return false; //it's already populated in the index, no need to create it
            }
            try
            {
                // Comment, link and smart link records have no sheet to copy, so they are marked
                // as rolled over here.
                if (autoInsertRecord.DestinationRecord.WPType == WorkpaperType.Comment || autoInsertRecord.DestinationRecord.WPType == WorkpaperType.Link || autoInsertRecord.DestinationRecord.WPType == WorkpaperType.SmartLink)
                {
                    autoInsertRecord.DestinationRecord.HasRolledOver = true;
                }

                var record = autoInsertRecord.DestinationRecord;
                AppState.SetStatusBar("Inserting record " + record.VisibleTitle);
                Log.Verbose("Inserting record {RecordName} in index sheet.", record.VisibleTitle);
                // A record with no section cannot be placed and returns false without adding an
                // error.
                if (record.Section == null) { return false; }
                var isTrialBalance = AppState.ApplicationType.Mode == Mode.TrialBalance && record.IsTrialBalanceItem;

                // Trial balance items go just above the current insert row: with an insert row of
                // 13, ExcelRow is 12 and the row is created at 13; other records go at the last
                // row of their section.
                record.ExcelRow = isTrialBalance ? tbInsertRow - 1 : AutoInsertUtils.findLastRowInSection(record.Section, this._destinationIndex);
                var insertRow = isTrialBalance ? record.ExcelRow + 1 : record.ExcelRow;
                // A row of 0 or less means no place was found, and the method falls through to
                // return false.
                if (record.ExcelRow > 0)
                {
                    // The last argument is 3 for trial balance rows and 2 for section rows.
                    this._destinationRepository.Create(record, insertRow, isTrialBalance ? 3 : 2);
                    return true;
                }
            }
            catch (Exception ex)
            {
                errorLog.AddError($"Error adding workpaper record {autoInsertRecord.DestinationRecord.VisibleTitle}. {ex.GetBestMessage()}");
            }
            return false;
        }

        private void CopyHyperlinksFromRecord(AutoInserts.Model.AutoInsertRecord autoInsertRecord, int destinationLinksColumn, int importLinksColumns, LogBuilder errorLog)
        {
            var destinationRecord = autoInsertRecord.DestinationRecord;
            // Uses the same row the record was created at: ExcelRow + 1 for trial balance items
            // and ExcelRow otherwise.
            var destinationIndexRow = (AppState.ApplicationType.Mode == Mode.TrialBalance && destinationRecord.IsTrialBalanceItem) ? destinationRecord.ExcelRow + 1 : destinationRecord.ExcelRow;
            // Hyperlinks are copied only for standalone link records and for any smart link
            // record.
            if (this._openingBalanceMode && ((autoInsertRecord.InsertMode == AutoInserts.Model.AutoInsertMode.InsertStandalone && destinationRecord.WPType == WorkpaperType.Link) || destinationRecord.WPType == WorkpaperType.SmartLink))
            {
                Range importHyperlinkCell = null;
                Range destinationHyperlinkCell = null;
                Range importCells = null;
                Range destinationCells = null;
                Font dFont = null;
                try
                {
                    importCells = ((_Worksheet)(this._importIndex)).Cells;
                    destinationCells = ((_Worksheet)(this._destinationIndex)).Cells;
                    importHyperlinkCell = importCells[autoInsertRecord.ImportRecord.ExcelRow, importLinksColumns] as Range;
                    destinationHyperlinkCell = destinationCells[destinationIndexRow, destinationLinksColumn] as Range;
                    // Either cell missing means there is nothing to copy between, so the method
                    // returns quietly.
                    if (importHyperlinkCell == null || destinationHyperlinkCell == null) { return; }

                    // Adding a hyperlink applies Excel's hyperlink styling to the cell, so the
                    // existing font settings are captured here and restored after the copy.
                    dFont = destinationHyperlinkCell.Font;
                    var oldColor = dFont.Color;
                    var oldUnderline = dFont.Underline;
                    var oldBold = dFont.Bold;
                    var oldItalic = dFont.Italic;
                    var oldName = dFont.Name;
                    var importHyperlinks = importHyperlinkCell.Hyperlinks;
                    Microsoft.Office.Interop.Excel.Hyperlinks destinationHyperlinks = ((_Worksheet)(this._destinationIndex)).Hyperlinks;
                    try
                    {
                        for (int i = 0; i < importHyperlinks.Count; i++)
                        {
                            // Excel's Hyperlinks collection is 1-based, so index i maps to item i
                            // + 1.
                            var hyperlink = importHyperlinks[1 + i];
                            try
                            {
                                // Each prior-year hyperlink is recreated on the destination cell
                                // with its address, sub-address and screen tip; null parts are
                                // passed as Missing.
                                destinationHyperlinks.Add(destinationHyperlinkCell,
                                                            hyperlink.Address,
                                                            hyperlink.SubAddress ?? System.Type.Missing,
                                                            hyperlink.ScreenTip ?? System.Type.Missing,
                                                            System.Type.Missing
                                                            //Remaining fields missing (h.TextToDisplay, h.Anchor)
                                                            );
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref hyperlink, "hyperlink");
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref importHyperlinks, "hyperlinks");
                        ComHelper.ReleaseCom(ref destinationHyperlinks, "destinationHyperlinks");
                    }

                    // The saved font settings are put back after all hyperlinks are added, and the
                    // cell is set to wrap text.
                    destinationHyperlinkCell.WrapText = true;
                    dFont.Color = oldColor;
                    dFont.Underline = oldUnderline;
                    dFont.Bold = oldBold;
                    dFont.Italic = oldItalic;
                    dFont.Name = oldName;
                }
                catch (Exception ex)
                {
                    // A hyperlink copy failure is reported to the user and logged with the
                    // exception, but does not fail the record.
                    errorLog.AddError("Unable to copy the hyperlink over for " + destinationRecord.VisibleTitle + ".");
                    Log.Error(ex, "Unable to copy the hyperlink over for {title}.", destinationRecord.VisibleTitle);
                }
                finally
                {
                    // Every COM object obtained in this method is released here, including on the
                    // early return.
                    ComHelper.ReleaseCom(ref dFont, "dFont");
                    ComHelper.ReleaseCom(ref importHyperlinkCell, "importHyperlinkCell");
                    ComHelper.ReleaseCom(ref destinationHyperlinkCell, "destinationHyperlinkCell");
                    ComHelper.ReleaseCom(ref importCells, "importCells");
                    ComHelper.ReleaseCom(ref destinationCells, "destinationCells");
                }
            }
        }

        public void Dispose()
        {
            // The import repository exists only in opening balances mode, hence the
            // null-conditional call.
            this._importRepository?.Dispose();
            this._destinationRepository?.Dispose();
            ComHelper.ReleaseCom(ref this._importIndex, "_importIndex", false);
            // Releases the index sheet references and the destination workbook reference that was
            // passed into the constructor.
            ComHelper.ReleaseCom(ref this._destinationIndex, "_destinationIndex");
            ComHelper.ReleaseCom(ref this._destinationWorkbook, "_destinationWorkbook");
        }
    }
}
