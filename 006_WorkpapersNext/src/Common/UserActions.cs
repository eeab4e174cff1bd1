/*
 * Handles the actions that users start from cells, hyperlinks and buttons in Excel workbooks, such
 * as navigating the index, toggling cell values, rolling rows up or down, refreshing the trial
 * balance, and editing workbook settings or workpaper items. Most actions that start from a cell
 * walk from the target range to its worksheet and workbook, and release each COM object they
 * obtain in a finally block. Many async actions first await AppState.Login(false) and stop quietly
 * if it returns false. Actions that write to a protected sheet unprotect it, make the change, then
 * protect it again, often by passing whether the sheet's status is outside
 * StatusConstants.CompletedStatuses. Row and column visibility is driven by text "true"/"false"
 * flags in the BF_Hide or Hide column, row 1, and roll-up named ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Clipboard = System.Windows.Forms.Clipboard;
using MessageBox = System.Windows.Forms.MessageBox;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Central.Model.Tax;
using Workpapers.Next.Common;
using Workpapers.Next.Common.Constants;
using Workpapers.Next.Import;
using Workpapers.Next.Model;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.AutoInserts;
using Workpapers.Next.Utilities.TrialBalanceImport;
using Workpapers.Next.Views;
using Workpapers.Next.Views.Cirrus.Refresh;
using Workpapers.Next.Views.Ledger;
using Workpapers.Next.Views.Users;
using Workpapers.Next.Views.WorkpaperItem;
using Workpapers.Next.Views.WorkpaperItems;
using Task = System.Threading.Tasks.Task;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Stateless entry points: every member is static, and shared state lives in AppState,
    /// AddinModule.CurrentInstance and the workbook itself (named ranges, sheet names and index
    /// rows), so each call reads what it needs afresh from Excel.
    /// </summary>
    public static class UserActions
    {
        /// <summary>
        /// Runs a full recalculation of the given Excel application, with callingMethod filled in
        /// by the compiler so the debug log shows which caller asked for it.
        /// </summary>
        public static void Calculate(Microsoft.Office.Interop.Excel._Application excelApp, [System.Runtime.CompilerServices.CallerMemberName] string callingMethod = "")
        {
            Log.Debug("{callingMethod} performing a full recalculate", callingMethod);
            // The workbook comes from the add-in's own application object and not from excelApp;
            // it only supplies the named ranges that are reloaded before calculating.
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            try {
                // Screen updating is paused for the reload and the recalculation, and the pause
                // ends when the using block is disposed, even if CalculateFull throws.
                using (new ExcelUiPauser().Pause()) {
                    // Named ranges are loaded into AppState before CalculateFull so any add-in
                    // functions that run during the recalculation can read the current workbook's
                    // names.
                    AppState.LoadNamedRangesForWorkbook(workbook);

                    excelApp.CalculateFull();
                }
            } catch (Exception exception) {
                // Calculation errors are logged as warnings and swallowed, so callers never see an
                // exception from this method.
                Log.Warning(exception, "Error whilst performing full calculation in Excel");
            } finally {
                ComHelper.ReleaseCom(ref workbook, "workbook", true);
            }
        }

        /// <summary>
        /// Sets Installed = true on each loaded Excel add-in whose name contains "Workpapers.Next",
        /// so Excel loads those XLL add-ins again.
        /// </summary>
        public static void ReregisterAddins()
        {
            Microsoft.Office.Interop.Excel.AddIns addins = null;
            try {
                Log.Debug("Attempting to reregistering XLL addins");
                addins = AddinModule.CurrentInstance.ExcelApp.AddIns;

                if (addins == null)
                    return;

                // COM collections are 1-based, so the loop runs from 1 to Count inclusive; for
                // three add-ins it reads items 1, 2 and 3.
                for (var i = 1; i <= addins.Count; i++) {
                    AddIn addin = addins[i];
                    try {
                        // The continue for non-matching add-ins still runs the finally below, so
                        // each add-in object read from the collection is released, including
                        // skipped ones.
                        if (!addin.Name.Contains("Workpapers.Next")) continue;

                        Log.Information("Reloading XLL Addin: {AddinName}", addin.Name);
                        addin.Installed = true;
                    } finally {
                        ComHelper.ReleaseCom(ref addin, "addin", true);
                    }
                }
            } catch (Exception e) {
                // Any failure stops the rest of the loop and is only logged; the collection itself
                // is still released in the outer finally.
                Log.Error(e, e.GetBestMessage());
            } finally {
                ComHelper.ReleaseCom(ref addins, "addins", true);
            }
        }

        /// <summary>
        /// Starts the add-workpaper UI for the target cell once the user is logged in; a failed or
        /// declined login ends the action with no message.
        /// </summary>
        public static async Task AddWorkpaper(Range target)
        {
            Log.Debug("Clicked 'Add Workpaper'");

            if (await AppState.Login(false) == false) {
                return;
            }

            Utils.AddWorkpaperUIStart(target);
        }

        /// <summary>
        /// Deletes the index record on the target's row through WorkpaperRecordRepository, which is
        /// asked to show its own confirmation prompt first.
        /// </summary>
        public static async Task DeleteWorkpaper(Range target)
        {
            Log.Debug("Clicked 'Delete Workpaper'");

            if (await AppState.Login(false) == false) {
                return;
            }

            var ws = target.Parent as Worksheet;

            try {
                var wsModel = new WorkpaperRecordRepository(ws);
                await wsModel.Delete(target.Row, confirmationPrompt: true);
            }
            catch {
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        /// <summary>
        /// Toggles the visibility of the rows between the next roll-up start and end markers below the selected cell
        /// </summary>
        /// <param name="target">The selected cell</param>
        public static void RollUp(Range target)
        {
            Log.Debug("RollUp: start");
            Worksheet sheet = null;
            try {
                sheet = target.Parent as Worksheet;

                var protectedSheet = sheet.ProtectContents;

                Log.Debug("RollUp: Unprotect Sheet");
                sheet.Unprotect();

                Log.Debug("RollUp: Get named ranges");
                var namedRanges = GetNamedRangeRows(sheet);

                Log.Debug("RollUp: Get rows");
                // GetNamedRangeRows returns names sorted by row, so FirstOrDefault picks the
                // nearest start marker below the selected row; the end marker is looked up on its
                // own in the same way.
                var startRow = namedRanges.FirstOrDefault(r => r.Name.StartsWith("Tm_StartRollUp") && r.Row > target.Row);
                Log.Debug("RollUp: Start at {Name}, Row {Row}", startRow?.Name, startRow?.Row);
                var endRow = namedRanges.FirstOrDefault(r => r.Name.StartsWith("Tm_EndRollUp") && r.Row > target.Row);
                Log.Debug("RollUp: End at {Name}, Row {Row}", endRow?.Name, endRow?.Row);

                // Nothing is changed unless both markers exist and the start is not below the end,
                // e.g. start at row 12 and end at row 20.
                if (startRow != null && endRow != null && startRow.Row <= endRow.Row)
                {
                    // The hidden state of the start marker's row decides the direction: a hidden
                    // start row means the block is being expanded, a visible one means it is being
                    // collapsed.
                    Log.Debug("RollUp: Set range {StartRow}:{WndRow} to {NotHidden}", startRow.Row, endRow.Row, !startRow.Hidden);
                    var bfHideColumn = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(sheet), "BF_Hide");
                    // When collapsing, or when the sheet has no usable BF_Hide column, the whole
                    // block gets one state; only an expansion with a BF_Hide column takes the
                    // slower per-group path below.
                    if (!bfHideColumn.HasValue || bfHideColumn < 0 || !startRow.Hidden)
                    {
                        SetRowsHidden(sheet, startRow.Row, endRow.Row, !startRow.Hidden);
                    }
                    else
                    {
                        // Splits the block into runs of rows with the same BF_Hide flag, so rows
                        // flagged "true" stay hidden while the rest of the block is shown.
                        var rows = GetRowGroups(sheet, startRow.Row, endRow.Row, bfHideColumn.Value);
                        using (new ExcelUiPauser().Pause())
                        {
                            // OrderBy on a bool puts false first, so the shown groups are unhidden
                            // before the groups that must stay hidden are set.
                            foreach (var rowGroup in rows.OrderBy(r => r.Hide))
                            {
                                SetRowsHidden(sheet, rowGroup.StartRow, rowGroup.EndRow, rowGroup.Hide);
                            }
                        }
                    }
                }

                // Protection is put back only if the sheet was protected on entry; the flag passed
                // to ProtectSheet is true only when the sheet's status matches none of
                // StatusConstants.CompletedStatuses.
                if (protectedSheet)
                {
                    Log.Debug("RollUp: protect sheet");
                    var status = sheet.GetWorksheetStatus();

                    sheet.ProtectSheet(StatusConstants.CompletedStatuses.All(s => !s.Equals(status)));
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the sheet may then be left unprotected, since
                // the re-protect step sits inside the same try.
                Log.Error(e, "Rollup error");
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", true);
            }
        }

        /// <summary>
        /// Allows the user to navigate to the sheet selected in the WP Index.
        /// </summary>
        /// <param name="target">The range the event has been fired upon.</param>
        public static async Task FollowHyperlink(Range target)
        {
            Log.Debug("Run follow hyperlink");

            //We navigate in the excel UI so Excel must be active
            if (AddinModule.CurrentInstance.ExcelApp.EnableEvents == false)
                return;

            var ws1 = target.Parent as Worksheet;
            if (ws1 == null)
                return;

            Worksheet gotoSheet = null;
            Workbook workbook = null;
            try
            {
                var workpapers = new WorkpaperRecordRepository(ws1);
                // Reads the index record on the clicked row; the record's type decides below
                // whether the click selects a sheet, downloads a template or only shows a message.
                var workpaper = workpapers.ReadFromRow(target.Row, true);

                // Records whose type maps to a worksheet reference hold a sheet id in Ref, which
                // GetSheetFromId resolves inside the same workbook.
                if (workpaper.WPType.GetRefFromType() == ReferenceType.Worksheet)
                {
                    workbook = ws1.Parent as Workbook;
                    gotoSheet = workbook.GetSheetFromId(workpaper.Ref);
                    if (gotoSheet == null)
                    {
                        MessageBox.Show(@"Sorry, the worksheet doesn't appear in this workpaper or has been deleted. " +
                                        @"We recommend deleting this row.");
                        return;
                    }
                    gotoSheet.Select();
                }
                else if (workpaper.WPType == WorkpaperType.UndownloadedTemplate)
                {
                    try
                    {
                        // A template not yet downloaded is fetched for this index row instead of
                        // navigating; download errors are logged as warnings and the click simply
                        // ends.
                        await new GenerateIndexUtility().DownloadWorkpaper(target, ws1, workpaper);
                        return;
                    }
                    catch (Exception e)
                    {
                        Log.Warning(e, "While downloading Workpaper");
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("This record in the index is not designed to be navigated to.");
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // COM failures during navigation are wrapped in a plain Exception with a
                // user-facing message and the COM error kept as the inner exception, so the caller
                // decides how to show it.
                throw new Exception("Unable to navigate to the related worksheet.", e);
            }
            finally
            {
                ComHelper.ReleaseCom(ref gotoSheet, "gotoSheet", false);
                ComHelper.ReleaseCom(ref workbook, "workbook", false);
                ComHelper.ReleaseCom(ref ws1, "ws", true);
            }
        }

        /// <summary>
        /// Allows the user to switch a 'cell box' between a pass or a fail status.
        /// </summary>
        /// <param name="target">The target range to apply the double click to.</param>
        public static async Task TickBox(Range target)
        {
            Log.Debug("Tick box selected");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            // The value change is kept in SwitchTickBox, apart from the login check, so it can
            // also be called without the login step.
            SwitchTickBox(target);
        }

        /// <summary>
        /// The tick box once the user is licensed: an editable cell switches between P and O.
        /// </summary>
        internal static void SwitchTickBox(Range target)
        {
            Worksheet sheet = null;
            try
            {
                sheet = target.Parent as Worksheet;
                // A locked cell on a protected sheet is left as it is; setting Value2 there would
                // fail, because Excel rejects edits to locked cells on protected sheets.
                if (sheet.ProtectContents && (bool)target.Locked)
                    return;
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", true);
            }

            var current = target.Value2 as string;
            // Only an exact "P" becomes "O"; any other value, including an empty cell or a number
            // (which makes the string cast null), becomes "P".
            target.Value2 = current == "P" ? "O" : "P";
        }

        /// <summary>
        /// Allows the user to switch a 'cell box' between a pass, work in progress, not selected or a fail status.
        /// </summary>
        /// <param name="target">The target range to apply the double click to.</param>
        public static async Task Toggle(Range target)
        {
            Log.Debug("Toggle selected");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            SwitchToggle(target);
        }

        /// <summary>
        /// The toggle once the user is licensed: an editable cell goes P, W, O and back to P.
        /// </summary>
        internal static void SwitchToggle(Range target)
        {
            Worksheet sheet = null;
            try
            {
                sheet = target.Parent as Worksheet;
                if (sheet.ProtectContents && (bool)target.Locked)
                    return;
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", true);
            }

            // A cell holding a number or being empty gives null here, which falls through to the
            // final branch and becomes "P".
            var current = target.Value2 as string;
            if (current == "P")
            {
                target.Value2 = "W";
            }
            else if (current == "W")
            {
                target.Value2 = "O";
            }
            else
            {
                target.Value2 = "P";
            }
        }

        /// <summary>
        /// Allows the user to switch a 'cell box' between a number of values.
        /// </summary>
        /// <param name="target">The target range to apply the double click to.</param>
        /// <param name="hyperlink">The hyperlink that triggered this action.</param>
        public static async Task CustomToggle(Range target, string hyperlink)
        {
            Log.Debug("Custom Toggle selected");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            SwitchCustomToggle(target, hyperlink);
        }

        /// <summary>
        /// The custom toggle once the user is licensed: an editable cell steps through the values
        /// named after "Go_Toggle_", e.g. Go_Toggle_Yes_No; a number there means the plain toggle.
        /// </summary>
        internal static void SwitchCustomToggle(Range target, string hyperlink)
        {
            Worksheet sheet = null;
            try
            {
                sheet = target.Parent as Worksheet;
                if (sheet.ProtectContents && (bool)target.Locked)
                    return;
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", true);
            }

            // For the hyperlink "Go_Toggle_Yes_No", splitting on '_' gives Go, Toggle, Yes, No,
            // and skipping the first two leaves the list Yes, No.
            var customToggleValues = hyperlink.Split(new[] {'_'}).Skip(2).ToList();

            // A hyperlink with nothing after the second underscore, or whose first value parses as
            // an int (e.g. "Go_Toggle_1"), falls back to the plain P/W/O cycle.
            if (customToggleValues.IsEmpty() || int.TryParse(customToggleValues.First(), out _))
            {
                SwitchToggle(target);
                return;
            }

            var value = target.Value2 as string;
            // With the list Yes, No: a cell holding "Yes" (index 0) moves to "No"; "No" is the
            // last item and wraps to "Yes"; an empty or unknown value also starts at "Yes".
            if (!customToggleValues.Contains(value) ||
                customToggleValues.IndexOf(value) == customToggleValues.Count() - 1)
            {
                target.Value2 = customToggleValues.First().Sanitise();
            }
            else
            {
                // The comparison above uses the raw list values while the written value goes
                // through Sanitise, so the cycle only advances when the stored text equals the raw
                // list item.
                target.Value2 = customToggleValues.ElementAt(customToggleValues.IndexOf(value) + 1).Sanitise();
            }
        }

        /// <summary>
        /// This method navigates to the Index page of a multi-page workbook
        /// </summary>
        public static void GoToIndex(Range target)
        {
            Log.Debug("Navigate to Index");
            Worksheet ws = null;
            Workbook wb = null;
            Worksheet sheetIndex = null;
            try
            {
                ws = target.Parent as Worksheet;
                if (ws == null)
                    return;

                wb = ws.Parent as Workbook;

                // Looks the sheet up by the fixed name "Index"; if it is missing, the click does
                // nothing and shows no message.
                sheetIndex = wb.GetSheetFromName("Index");

                if (sheetIndex != null)
                {
                    sheetIndex.Activate();
                    ComHelper.ReleaseCom(ref sheetIndex, "index", true);
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheetIndex, "index", true);
                ComHelper.ReleaseCom(ref wb, "wb", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        public static async Task ShowStatusLog(Range target)
        {
            Log.Debug("View Status Log");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            var ws = target.Parent as Worksheet;
            if (ws == null)
                return;

            Workbook wb = null;
            try
            {
                wb = ws.Parent as Workbook;
                // The row's index record selects which status log entries StatusLogRepository
                // returns; those entries are then shown in a WPF window hosted by
                // WPFContainerWindow.
                var logs = new StatusLogRepository(wb).GetLogs(new WorkpaperRecordRepository(ws).ReadFromRow(target.Row, true));
                var view = new StatusLogWindow(logs);
                var container = new WPFContainerWindow(view);
                UIUtils.OpenWindow(container);
            }
            catch
            {
                ComHelper.ReleaseCom(ref wb, "workbook", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        public static async Task RefreshSummary(Range target)
        {
            Log.Debug("Refresh the summary");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            var ws = target.Parent as Worksheet;
            if (ws == null)
                return;

            Workbook wb = null;
            try
            {
                wb = ws.Parent as Workbook;
                // Rebuilds the workbook's summary through SummaryRepository, passing true; the
                // repository does the work and this method only supplies the workbook.
                new SummaryRepository(wb).RefreshSummary(true);
            }
            catch
            {
                ComHelper.ReleaseCom(ref wb, "workbook", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        /// <summary>
        /// Open the help page for this addin
        /// </summary>
        public static void Help()
        {
            // Opens the add-in's help page in the browser without any login check.
            Utils.OpenInBrowser(@"https://support.workpaper-help.example/support/solutions/5000104366");
        }

        public static async Task StartAutoInserts(bool showAiOptions = false)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            // The options are built from whatever workbook is active at the time; showAiOptions is
            // passed to the panel unchanged.
            var aiOptions = new AutoInsertUiParameters(AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook);
            Utils.GetMainPane().ShowPanel(new AutoInsertOptions(aiOptions, showAiOptions));
        }
        internal static void Chat(Range target)
        {
            Log.Debug("View chat");

            var ws = target.Parent as Worksheet;

            try
            {
                // The index record on the target row is handed to the chat panel, which
                // DeferredActivate then brings forward.
                var wpr = new WorkpaperRecordRepository(ws).ReadFromRow(target.Row, true);
                var container = Utils.GetMainPane();
                container.ShowPanel(PanelType.Chat, wpr: wpr);
                container.DeferredActivate();
            }
            catch
            {
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        internal static void ExpandCollapse(Range target, bool forceExpand = false)
        {
            Log.Debug("Expand/Collapse");

            // Only applies in trial-balance mode; in any other mode the double-click has no
            // effect.
            if (AppState.ApplicationType.Mode != Mode.TrialBalance)
                return;

            using (new ExcelUiPauser().Pause())
            {
                Worksheet ws = null;
                WorkpaperRecordRepository wpRepo = null;
                Range row = null;

                try
                {
                    ws = target.Parent as Worksheet;
                    wpRepo = new WorkpaperRecordRepository(ws);
                    // The Expanded column is found through the sheet's column info; sheets without
                    // that column are ignored.
                    var expandedColIndex = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(ws), "Expanded");
                    if (!expandedColIndex.HasValue)
                        return;

                    var expandedColValue = expandedColIndex.Value;
                    var target1 = wpRepo.ReadFromRow(target.Row, false);
                    // Only trial-balance item rows can expand or collapse; any other kind of row
                    // returns here.
                    if (!target1.IsTrialBalanceItem)
                        return;

                    // forceExpand always leaves the row expanded, while a normal click flips the
                    // stored state; the new value is written back to the Expanded column of the
                    // same row.
                    target1.Expanded = forceExpand || !target1.Expanded;
                    RangeUtils.UpdateRange(ws, target.Row, expandedColValue, target1.Expanded);

                    // Hide/show all elements with same Sort index except itself
                    var hide = !target1.Expanded;
                    var cont = true;
                    // cont is never set to false, so the loop ends only at the break. For example,
                    // with the target on row 20 with SortId 7, rows 21 to 23 with SortId 7 and row
                    // 24 with SortId 8, only rows 21 to 23 are hidden or shown.
                    for (var i = 1; cont; i++)
                    {
                        var nextRow = wpRepo.ReadFromRow(target.Row + i, false);
                        if (nextRow.SortId != target1.SortId)
                            break;

                        try
                        {
                            row = ws.Cells[nextRow.ExcelRow, 1] as Range;
                            row.EntireRow.Hidden = hide;
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref row, "row", true);
                        }
                    }
                }
                finally
                {
                    wpRepo.Dispose();
                    ComHelper.ReleaseCom(ref ws, "ws", true);
                }
            }
        }

        /// <summary>
        /// Expands or collapses every trial-balance account in the TrialBalance named range of the
        /// Index sheet at once.
        /// </summary>
        internal static void ExpandCollapseAll(Range target, bool ShowAll)
        {
            Log.Debug("Expand/Collapse All");

            if (AppState.ApplicationType.Mode != Mode.TrialBalance)
                return;

            using (new ExcelUiPauser().Pause())
            {
                Worksheet ws = null;
                Workbook wb = null;
                WorkpaperRecordRepository wpRepo = null;
                Range tb = null;
                Range row = null;

                try
                {
                    ws = target.Parent as Worksheet;
                    // Only runs from the sheet named "Index"; clicks from any other sheet return
                    // without changes.
                    if (ws == null || ws.Name != "Index")
                        return;

                    var expandedColIndex = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(ws), "Expanded");
                    if (!expandedColIndex.HasValue)
                        return;

                    var expandedColValue = expandedColIndex.Value;

                    // Work through TB range and update Expanded column and rows
                    wb = ws.Parent as Workbook;
                    tb = RangeUtils.GetNamedRange(wb, "TrialBalance");
                    if (tb == null)
                        return;

                    wpRepo = new WorkpaperRecordRepository(ws);
                    // When showing all, every row of the trial-balance range is unhidden in one
                    // call first, so the loop below only has to update the Expanded flags.
                    if (ShowAll)
                    {
                        // Show all rows first
                        try
                        {
                            row = tb.Rows;
                            row.EntireRow.Hidden = false;
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref row, "row", true);
                        }
                    }

                    // Walks each row of the range: with tb starting at row 10 and spanning 40
                    // rows, i runs from 10 to 49.
                    for (var i = tb.Row; i <= tb.Row + tb.Rows.Count - 1; i++)
                    {
                        var wpr = wpRepo.ReadFromRow(i, false);
                        // Account rows stay visible and only get their Expanded flag set; when
                        // collapsing, the workpaper rows under them are hidden, and the loop never
                        // unhides a row itself.
                        if (wpr.IsTrialBalanceAccount)
                        {
                            wpr.Expanded = ShowAll;
                            RangeUtils.UpdateRange(ws, i, expandedColValue, ShowAll);
                        }
                        else if (!ShowAll && wpr.IsTrialBalanceWorkpaper)
                        {
                            try
                            {
                                row = ws.Cells[wpr.ExcelRow, 1] as Range;
                                row.EntireRow.Hidden = true;
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref row, "row", true);
                            }
                        }
                    }
                }
                finally
                {
                    wpRepo?.Dispose();
                    ComHelper.ReleaseCom(ref wb, "workbook", false);
                    ComHelper.ReleaseCom(ref ws, "ws", true);
                    ComHelper.ReleaseCom(ref tb, "tb", true);
                }
            }
        }

        /// <summary>
        /// Finds every workbook name whose short name equals rangeName, then jumps straight to it
        /// if there is exactly one, or lists the matches otherwise.
        /// </summary>
        internal static void SumRangeDetails(Range target, string rangeName)
        {
            Log.Debug("View Sum Range details");

            var ws = target.Parent as Worksheet;
            if (ws == null)
                return;

            var wb = ws.Parent as Workbook;
            try
            {
                var nameRanges = new List<RangeDetail>();
                var names = wb.Names;
                try
                {
                    // The Names collection is 1-based, hence Item(i + 1) for a 0-based counter.
                    for (var i = 0; i < names.Count; i++)
                    {
                        var name = names.Item(i + 1);
                        try
                        {
                            // A sheet-scoped name such as "Sheet2!Total" splits into "Sheet2" and
                            // "Total" and keeps "Total"; a workbook-level "Total" has no '!' and
                            // keeps itself, so both scopes can match.
                            var fullName = name.Name.Split('!');
                            var name1 = fullName.Length > 1 ? fullName[1] : fullName[0];
                            if (name1 == rangeName)
                            {
                                nameRanges.Add(new RangeDetail
                                {
                                    FullName = name.Name,
                                    ShortName = name1,
                                    Value = name.RefersToRange.Value2,
                                    AddressR1C1 = name.RefersToR1C1
                                });
                            }
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref name, "name", true);
                        }
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref names, "names", true);
                }

                // Exactly one match navigates at once; no matches or several matches both open the
                // list window, which is empty in the first case.
                if (nameRanges.Count() == 1)
                {
                    nameRanges.First().NavigateTo();
                    return;
                }

                OpenSumRangeDetails(nameRanges);
            }
            finally
            {
                ComHelper.ReleaseCom(ref wb, "wb", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        /// <summary>
        /// Lists the ranges of that name to choose from. Kept apart from SumRangeDetails, so a
        /// single range is gone to without loading WPF (which Mono lacks).
        /// </summary>
        private static void OpenSumRangeDetails(List<RangeDetail> nameRanges)
        {
            var view = new SumRangeDetailsWindow(nameRanges);

            var container = new WPFContainerWindow(view);

            UIUtils.OpenWindow(container);
        }

        internal static async Task ConfigureFileSource() {
            Log.Debug("Open configure accounting file source menu");

            if (await AppState.Login(false) == false) {
                return;
            }

            // Opens the panel where the accounting file source is set, once the user is logged in.
            Utils.GetMainPane().ShowPanel(PanelType.FileSources);
        }

        /// <summary>
        /// Refreshes the trial balance of the active workbook behind a loader, then activates its
        /// Index sheet.
        /// </summary>
        internal static async Task RefreshTrialBalance()
        {
            // A synchronisation context is ensured before the awaits, so work after each await
            // returns to the context that Excel's UI thread uses.
            AppState.EnsureSynchronisationContextExists();

            Workbook workbook = null;
            Worksheet index = null;
            try
            {
                //This method should only apply to the open workbook (where the end user has clicked the refresh button)
                workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;

                await UIUtils.RunLoaderAsync(async () =>
                {
                    using (new ExcelUiPauser().Pause())
                    {
                        // The workbook is passed in, so the overload below neither fetches nor
                        // releases it; this method releases it in its own finally.
                        await RefreshTrialBalance(workbook);
                        index = workbook.GetSheetFromName("Index");
                        index.Activate();
                    }
                }, "Refresh Trial Balance");
            }
            finally
            {
                ComHelper.ReleaseCom(ref index, "index", false);
                ComHelper.ReleaseCom(ref workbook, "workbook", true);
            }
        }

        /// <summary>
        /// Imports trial-balance rows from the workbook's connection service into the workbook.
        /// With passThroughError set, failures are rethrown to the caller instead of shown to the
        /// user; isRefresh is passed on to the service calls.
        /// </summary>
        internal static async Task RefreshTrialBalance(Workbook workbook, ConnectionService service = null, bool passThroughError = false, bool isRefresh = true)
        {
            Log.Debug("Refresh trial balance");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            // Only a workbook fetched here is released at the end; a workbook passed in by the
            // caller stays the caller's to release.
            var disposeWb = false;
            if (workbook == null)
            {
                workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                disposeWb = true;
            }

            if (service == null)
            {
                service = ConnectionService.GetActiveConnectionService(workbook);
            }

            AppState.GetWorkbookConfig(workbook);

            // Cl_FileId holds the file id in the accounting source; with no id set there is
            // nothing to import, so the user is taken to the file source panel.
            var fileId = RangeUtils.GetRangeValue(workbook, "Cl_FileId");
            if (string.IsNullOrEmpty(fileId))
            {
                await ConfigureFileSource();
                return;
            }

            try
            {
                try
                {
                    var endDate = DateUtils.GetWorkbookEndDate(workbook);

                    //if the end date is not set, we shouldn't be able to refresh
                    if (endDate == DateTime.MinValue && service.RequiresDates)
                    {
                        throw new ArgumentException(
                            "No valid date is selected to be able to import trial balance.");
                    }

                    var beginningDate = DateUtils.GetWorkbookStartDate(workbook);

                    // These two workbook flags are read here and only passed to the import, which
                    // uses them for comparative and variance columns.
                    var fetchComparatives = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareComparatives");
                    var showVariance = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareVariance");

                    if (service == null)
                    {
                        //if service is still null at this point,
                        //prompt the user to configure a file source
                        await ConfigureFileSource();
                        return;
                    }
                    else
                    {
                        IEnumerable<DTOs.ITrialBalanceRow> trialBalances = null;
                        // Connection types that work with datasets read the dataset and
                        // comparative dataset ids stored in the workbook and also fetch a taxonomy
                        // after the trial balance.
                        if (service.ApiType == DTOs.Enums.ApiType.Cirrus)
                        {
                            var dataID = RangeUtils.GetRangeValue<string>(workbook, "Cl_DatasetId");
                            var compareDataID = RangeUtils.GetRangeValue<string>(workbook, "Cl_ComparativeDatasetId");
                            var cirrusService = service as CirrusService;
                            var isFullRefresh = false;
                            // On a refresh, unless the source's own API type is the one excluded
                            // below, the user picks between a full and a partial refresh;
                            // cancelling the dialog ends the refresh without importing anything.
                            if (isRefresh)
                            {
                                var source = await cirrusService.GetSource(dataID);

                                if (source.ApiType != DTOs.Cirrus.SourceData.CirrusApiType.Myob)
                                {
                                    var refreshView = new CirrusRefreshView(source.ApiType) {ShowInTaskbar = true};
                                    if (refreshView.ShowDialog() == true)
                                    {
                                        isFullRefresh = refreshView.IsFullRefresh;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }

                            trialBalances = await cirrusService.GetTrialBalance(fileId, beginningDate, endDate,
                                dataID, compareDataID, isRefresh, isFullRefresh);

                            // The taxonomy is fetched for the same file, dataset and dates, and
                            // written to the hidden Taxonomy sheet by UpdateTaxonomy.
                            var taxonomy = await cirrusService.GetTaxonomy(fileId, dataID, beginningDate, endDate);
                            UpdateTaxonomy(taxonomy, workbook);
                        }
                        else if (service.ApiType == DTOs.Enums.ApiType.Pelvetro)
                        {
                            // The import mode defaults to showing all sub-accounts and is only
                            // replaced when Cl_XPAImportMode can be read and converted; a read
                            // failure is logged and the default is kept.
                            var importMode = XpaImportMode.ShowAllSubAccounts;
                            try
                            {
                                importMode = RangeUtils.GetRangeValue<XpaImportMode>(workbook, "Cl_XPAImportMode");
                            }
                            catch (Exception e)
                            {
                                Log.Warning(e, "Error retrieving XPA Import Mode");
                            }
                            
                            trialBalances = await (service as Services.Connections.PelvetroService).GetTrialBalance(fileId,
                                beginningDate, endDate, importMode, isRefresh);
                        }
                        else
                        {
                            trialBalances = await service.GetTrialBalance(fileId, beginningDate, endDate, isRefresh);
                        }

                        // The rows are materialised with ToList before importing, then the
                        // TrialBalance_LastImported named range is stamped with the local time of
                        // the import.
                        new TrialBalanceImport().ImportTrialBalance(workbook, trialBalances.ToList(), fetchComparatives,
                            showVariance);
                        RangeUtils.UpdateRange(workbook, "TrialBalance_LastImported", DateTime.Now, UpdateValueType.Date);
                    }
                }
                catch (AggregateException aggregateException) {
                    if (passThroughError) {
                        throw aggregateException.InnerException;
                    }
                    
                    Log.Warning(aggregateException, "Exception while refreshing balances");
                    MessageBox.Show(aggregateException.InnerException.Message);
                }
                catch (Exception err) {
                    if (passThroughError) {
                        throw;
                    }

                    // Other errors, including the missing-date ArgumentException above, are shown
                    // through the Show extension unless passThroughError asks for a rethrow.
                    err.Show();
                }
            }
            finally
            {
                if (disposeWb)
                    ComHelper.ReleaseCom(ref workbook, "wb", true);
            }
        }

        /// <summary>
        /// Names the active cell "Reconcile_" plus a user-supplied name, scoped to the cell's own
        /// sheet.
        /// </summary>
        internal static async Task AddReconciliationField()
        {
            Log.Debug("Add reconciliation field");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            Worksheet ws = null;
            Range range = null;
            Names names = null;
            try
            {
                range = AddinModule.CurrentInstance.ExcelApp.ActiveCell;
                ws = range.Parent as Worksheet;

                // Only a single cell may be named; a multi-cell selection stops with a message.
                if (range.Cells.Count > 1)
                {
                    MessageBox.Show("Must select a single cell before adding a reconciliation field");
                    return;
                }
                
                // Excel's Application.InputBox returns the boolean False on Cancel, whose string
                // form "False" is caught by the check below; a typed name of "false" is treated
                // the same way.
                string reconcileName =
                    AddinModule.CurrentInstance.ExcelApp.InputBox("Supply a name for the range").ToString();
                if (reconcileName.ToLower() == "false")
                {
                    return;
                }

                // The name is title-cased and its spaces removed, so "bank balance" becomes
                // "BankBalance" and the range is named "Reconcile_BankBalance".
                reconcileName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reconcileName);
                reconcileName = reconcileName.Replace(" ", String.Empty);

                if (reconcileName == "")
                {
                    return;
                }
                
                if (string.IsNullOrEmpty(reconcileName))
                {
                    MessageBox.Show("You must specify a name before adding a reconciliation field");
                    return;
                }

                if (ws == null)
                    return;

                names = ws.Names;

                // Names.Add rejects names that Excel does not accept, such as ones with
                // punctuation; that error lands in the catch below and is shown to the user.
                names.Add("Reconcile_" + reconcileName, range);
                MessageBox.Show("Successfully added reconciliation field");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to add a reconciliation field");
                MessageBox.Show("Unable to add a reconciliation field: " + ex.Message);
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", false);
                ComHelper.ReleaseCom(ref range, "range", false);
                ComHelper.ReleaseCom(ref ws, "sheet", false);
            }
            
        }

        /// <summary>
        /// Builds a VLOOKUP formula that looks up the selected row's SortId in the Index sheet and
        /// returns the selected column's value, then copies it to the clipboard.
        /// </summary>
        internal static async Task AddReferenceFormula()
        {
            Log.Debug("Add reference formula");

            if (await AppState.Login(false) == false)
            {
                return;
            }

            Worksheet ws = null;
            Range range = null;
            Range cell = null;

            try
            {
                range = AddinModule.CurrentInstance.ExcelApp.ActiveCell;
                ws = range.Parent as Worksheet;

                if (AppState.ApplicationType.Mode != Mode.TrialBalance)
                {
                    MessageBox.Show("You must select a cell in the trial balance in the index page of a workpaper");
                    return;
                }

                if (range.Cells.Count > 1)
                {
                    MessageBox.Show("You must select a single cell before adding a reference formula");
                    return;
                }

                if (ws.Name != "Index")
                {
                    MessageBox.Show("Must select a cell in the index worksheet before adding a reference formula");
                    return;
                }

                var sortIdColIndex = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(ws), "SortId");
                if (!sortIdColIndex.HasValue)
                {
                    MessageBox.Show("Index sheet is not configured with the correct columns");
                    return;
                }

                // The lookup key is the SortId cell on the selected row, not the selected cell
                // itself.
                cell = ws.Cells[range.Row, sortIdColIndex.Value] as Range;

                var lookupValue = cell.Value2?.ToString() ?? string.Empty;

                // Numeric SortIds stored as real numbers stay unquoted; a key that is not an
                // integer, has a leading apostrophe or uses the "@" text format is wrapped in
                // quotes so VLOOKUP matches it as text. For example, 12 stays 12 while A12 becomes
                // "A12".
                if (!int.TryParse(lookupValue, out _)
                   || cell.PrefixCharacter?.ToString() == "'"
                   || cell.NumberFormat?.ToString() == "@")
                {
                    lookupValue = $"\"{lookupValue}\"";
                }

                // VLOOKUP can only return columns to the right of its key column, so a selected
                // cell left of the SortId column is refused.
                if (cell.Column > range.Column)
                {
                    MessageBox.Show($"Please select a cell in column {RangeUtils.GetColumnLetter(cell.Column)} or higher");
                    return;
                }
                
                // With SortId in column C (3) and the selected cell in column F (6), matchIndex is
                // 6 - 3 + 1 = 4, giving =VLOOKUP(key,Index!$C:$F,4,0); the final 0 asks for an
                // exact match.
                var matchIndex = (range.Column - cell.Column + 1);

                var formula =
                    $"=VLOOKUP({lookupValue},Index!${RangeUtils.GetColumnLetter(cell.Column)}:${RangeUtils.GetColumnLetter(range.Column)},{matchIndex},0)";
                Clipboard.SetText(formula);
                MessageBox.Show("A reference formula has been created and copied to the clipboard. You can Paste this formula into a cell of your choosing.");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to add a reference formula");
                MessageBox.Show("Unable to add a reference formula: " + ex.Message);
            }
            finally
            {
                ComHelper.ReleaseCom(ref cell, "cell", true);
                ComHelper.ReleaseCom(ref range, "range", true);
                ComHelper.ReleaseCom(ref ws, "sheet", true);
            }
        }

        /// <summary>
        /// Copies each property of details that carries a DescriptionAttribute into the workbook
        /// range named by that description.
        /// </summary>
        internal static void UpdateClientDetails(Workbook wb, DTOs.ClientDetail details)
        {
            Log.Debug("Update client details");

            // A null workbook falls back to the active one; the finally releases the workbook in
            // both cases, including one passed in by the caller.
            wb = wb ?? AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;

            try
            {
                foreach (var prop in details.GetType().GetProperties())
                {
                    var attrs = prop.GetCustomAttributes(false);
                    if (!attrs.Any())
                        continue;

                    // Properties without a DescriptionAttribute are skipped; the attribute's text
                    // is the name of the target range.
                    if (!(attrs.FirstOrDefault(x => x is DescriptionAttribute) is DescriptionAttribute attr)) continue;
                    try
                    {
                        var val = prop.GetValue(details, null);
                        // Enum values are written as their description text rather than their
                        // numeric value; null values are skipped, so an existing range value is
                        // left as it is.
                        if (val is Enum)
                        {
                            val = (val as Enum).GetDescription();
                        }

                        if (val == null)
                            continue;

                        // A failure on one property is ignored, so the remaining properties are
                        // still written.
                        RangeUtils.UpdateRange(wb, attr.Description, val, UpdateValueType.Value);
                    }
                    catch
                    {
                        //ignored
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error writing values to worksheet");
                MessageBox.Show("Error writing values to worksheet");
            }
            finally
            {
                ComHelper.ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// Writes the period end date, and the start date only when one is given, into the
        /// PeriodEndDate and PeriodStartDate named ranges.
        /// </summary>
        internal static void UpdatePeriodDates(Workbook wb, DateTime endDate, DateTime? beginningDate = null)
        {
            Log.Debug("Update period dates");

            // The active workbook is used, and released, only when the caller passes null; a
            // caller's workbook is left for the caller to release.
            var releaseWb = false;
            if (wb == null)
            {
                wb = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                releaseWb = true;
            }

            try
            {
                RangeUtils.UpdateRange(wb, "PeriodEndDate", endDate, UpdateValueType.Date);
                if (beginningDate != null)
                {
                    RangeUtils.UpdateRange(wb, "PeriodStartDate", beginningDate, UpdateValueType.Date);
                }
            }
            catch (Exception e)
            {
                Log.ForContext("BeginningDate", beginningDate).ForContext("EndDate", endDate)
                    .Error(e, "Error whilst updating the period dates");
                MessageBox.Show("Error writing dates to worksheet");
            }
            finally
            {
                if (releaseWb)
                    ComHelper.ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// Stores the chosen connection and its options in the workbook's Cl_ named ranges, which
        /// RefreshTrialBalance reads back later.
        /// </summary>
        internal static void UpdateSoftwareDetails(Workbook wb, ConnectionService service, bool showComparatives = false,
            bool showVariance = false, string username = null, string password = null, Guid? datasetId = null, Guid? comparativeDatasetId = null)
        {
            Log.Debug("Update Software Details");

            var releaseWb = false;
            if (wb == null)
            {
                wb = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                releaseWb = true;
            }

            try
            {
                // A null service writes a null software type; the service name is only written
                // when one is known.
                RangeUtils.UpdateRange(wb, "Cl_SoftwareType", service?.ApiType, UpdateValueType.Value);

                if (service?.Name != null)
                {
                    RangeUtils.UpdateRange(wb, "Cl_Software", service.Name, UpdateValueType.Value);
                }

                RangeUtils.UpdateRange(wb, "Cl_SoftwareComparatives", showComparatives, UpdateValueType.Value);
                RangeUtils.UpdateRange(wb, "Cl_SoftwareVariance", showVariance, UpdateValueType.Value);

                // Credentials are written only for services that require a username and password,
                // so other services leave any stored values in place.
                if (service != null && service.RequiresUserPassword)
                {
                    RangeUtils.UpdateRange(wb, "Cl_SoftwareUsername", username, UpdateValueType.Value);
                    RangeUtils.UpdateRange(wb, "Cl_SoftwarePassword", password, UpdateValueType.Value);
                }

                // Dataset ids are stored as strings; a null id writes null, clearing the earlier
                // value.
                RangeUtils.UpdateRange(wb, "Cl_DatasetId", datasetId?.ToString(), UpdateValueType.Value);
                RangeUtils.UpdateRange(wb, "Cl_ComparativeDatasetId", comparativeDatasetId?.ToString(), UpdateValueType.Value);
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error storing software details");
                MessageBox.Show("Error storing software details");
            }
            finally
            {
                if (releaseWb)
                    ComHelper.ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// Marks the workbook's file source as "Excel" and shows the Trial Balance Import sheet for
        /// manual entry.
        /// </summary>
        internal static void SetExcelAsSource(Workbook wb)
        {
            var releaseWb = false;
            if (wb == null)
            {
                wb = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                releaseWb = true;
            }

            try
            {
                // A non-empty Cl_FileId lets RefreshTrialBalance get past its missing-file-id
                // check instead of opening the file source panel.
                RangeUtils.UpdateRange(wb, "Cl_FileId", "Excel", UpdateValueType.Value);

                var tbImport = wb.GetSheetFromName("Trial Balance Import");
                tbImport.Visible = XlSheetVisibility.xlSheetVisible;
                tbImport.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Unable to find 'Trial Balance Import' sheet");
                MessageBox.Show("Unable to find 'Trial Balance Import' sheet");
            }
            finally
            {
                if (releaseWb)
                    ComHelper.ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// Lets the user pick a staff member for the role named by type and stores that person on
        /// the workbook, then sends the details to WorkpaperService.
        /// </summary>
        internal static async Task SelectUser(Range target, string type)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            Worksheet ws = null;
            Workbook wb = null;
            Worksheet homeSheet = null;
            var homeSheetWasProtected = false;
            try
            {
                ws = target.Parent as Worksheet;
                if (ws == null)
                    return;

                wb = ws.Parent as Workbook;

                var view = new UserSelect(type) { ShowInTaskbar = true, Topmost = true };
                var result = view.ShowDialog();
                // ShowDialog returns a nullable bool; both closing the window and cancelling give
                // a non-true result and end the action.
                if (!result.HasValue || !result.Value)
                {
                    return;
                }

                // The Home sheet is unprotected for the writes below, and its prior protection
                // state is remembered so it can be restored afterwards, on the error path as well.
                homeSheet = wb.GetSheetFromName("Home");
                if (homeSheet != null)
                {
                    homeSheetWasProtected = homeSheet.ProtectContents;
                    homeSheet.Unprotect();
                }

                // With type "Partner" this writes the Firm_Partner and Firm_PartnerId ranges; a
                // null selection writes null to both.
                RangeUtils.UpdateRange(wb, "Firm_" + type, view.SelectedUser?.FullName, UpdateValueType.Value);
                RangeUtils.UpdateRange(wb, "Firm_" + type + "Id", view.SelectedUser?.Id.ToString(), UpdateValueType.Value);

                // The workbook details, including the new user, are sent to WorkpaperService
                // before the sheet is protected again.
                await WorkpaperService.UpdateDetails(wb);

                if (homeSheetWasProtected)
                    homeSheet.Protect();
            }
            catch (Exception ex)
            {
                ex.Show();
                Log.Error(ex, "Error selecting user");
                if (homeSheetWasProtected)
                    homeSheet.Protect();
            }
            finally
            {
                ComHelper.ReleaseCom(ref homeSheet, "home", true);
                ComHelper.ReleaseCom(ref wb, "wb", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        internal static async Task SetStatus(Workbook wb, DTOs.Enums.WorkpaperStatus status)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            try
            {
                // The status is sent to WorkpaperService first; if that fails, the local workbook
                // config keeps its old status.
                await WorkpaperService.UpdateStatus(wb, status);

                var workbookConfig = AppState.GetWorkbookConfig(wb);
                workbookConfig?.SetWorkpaperStatus(status);
            }
            catch (Exception e)
            {
                MessageBox.Show($@"Failed to update status. {e.Message}");
                Log.Error(e, "Error while setting status");
            }
        }

        /// <summary>
        /// Turns the clipboard text into a hyperlink on the range when SmartLinkParser recognises
        /// it, using the link's text both as the shown text and as the screen tip.
        /// </summary>
        internal static void PasteSmartLink(Range range)
        {
            var sheetModel = range.Parent as Worksheet;
            var toggleProtection = false;
            try
            {
                // The sheet's protection state is read before unprotecting, so the finally only
                // protects the sheet again if it was protected on entry.
                toggleProtection = sheetModel.ProtectContents;
                if (toggleProtection)
                {
                    sheetModel.Unprotect();
                }

                if (SmartLinkParser.TryGetSmartLink(Clipboard.GetText(), out var smartLink))
                {
                    Hyperlinks hyperlinks = sheetModel.Hyperlinks;
                    try
                    {
                        hyperlinks.Add(range, smartLink.Url, ScreenTip: smartLink.Text, TextToDisplay: smartLink.Text);
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref hyperlinks, "hyperlinks", true);
                    }
                }
                else
                {
                    // Clipboard text that is not a SmartLink raises an ArgumentException, which
                    // the first catch only shows to the user, without logging it.
                    throw new ArgumentException("Clipboard does not contain a valid SmartLink");
                }
            }
            catch (ArgumentException e)
            {
                e.Show();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error pasting SmartLink");
                e.Show();
            }
            finally
            {
                // The worksheet status is read before protecting again; ProtectSheet's flag is
                // true only when that status is not one of the completed statuses.
                var status = sheetModel.GetWorksheetStatus();
                if (toggleProtection)
                {
                    sheetModel.ProtectSheet(StatusConstants.CompletedStatuses.All(s => !s.Equals(status)));
                }

                ComHelper.ReleaseCom(ref sheetModel, "sheet", true);
            }
        }

        internal static async Task CreateWorkpaperItem(Range range)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            var worksheet = range.Parent as Worksheet;

            try
            {
                // Workpaper items can only be made against ranges on workpaper sheets, so the
                // Index sheet is refused.
                if (worksheet.Name == "Index")
                {
                    MessageBox.Show("You cannot create a Workpaper Item against a range in the Index file.");
                    return;
                }
                var workpaperItemView = new WorkpaperItemView(range) { ShowInTaskbar = true };
                workpaperItemView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
            finally
            {
                ComHelper.ReleaseCom(ref worksheet, "sheet", true);
            }
        }

        /// <summary>
        /// Creates a workpaper item against a whole sheet; errors from the view are shown to the
        /// user and not logged.
        /// </summary>
        internal static async Task CreateWorkpaperItem(Worksheet sheet)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            try
            {
                var workpaperItemView = new WorkpaperItemView(sheet) { ShowInTaskbar = true };
                workpaperItemView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
        }

        /// <summary>
        /// Creates a workpaper item against a sheet id in the given workbook, with no Excel sheet
        /// object needed.
        /// </summary>
        internal static async Task CreateWorkpaperItem(Workbook workbook, string sheetId)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            try
            {
                var workpaperItemView = new WorkpaperItemView(workbook, sheetId) { ShowInTaskbar = true };
                workpaperItemView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
        }

        /// <summary>
        /// Edits an existing workpaper item in a dialog that stays on top of other windows.
        /// </summary>
        internal static async Task EditWorkpaperItem(WorkpaperItemExpanded item, Workbook workbook)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            try
            {
                var workpaperItemView = new WorkpaperItemView(item, workbook) { ShowInTaskbar = true, Topmost = true };
                workpaperItemView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
        }

        /// <summary>
        /// Edits the workpaper item linked to a named range on the cell's sheet, fetching it by
        /// workpaper id, sheet id and range name.
        /// </summary>
        internal static async Task EditWorkpaperItem(Range cell, string rangeName)
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }
            
            var ws = cell.Parent as Worksheet;
            if (ws == null)
                return;

            var wb = ws.Parent as Workbook;
            if (wb == null) 
                return;

            try
            {
                // The workpaper id is read from the workbook; a workbook without one cannot own
                // items, so the action stops with an error shown to the user.
                var worksheetId = WorkpaperService.GetWorkpaperId(wb);
                if (!worksheetId.HasValue)
                {
                    throw new Exception("Unable to retrieve the workpaper Id");
                }
                var sheetId = ws.GetSheetId();
                var workpaperItemService = new WorkpaperItemService();
                var workpaperItem = await workpaperItemService.GetWorkpaperItemFromRange(worksheetId.Value, sheetId, rangeName);
                
                // The sheet's id and current name are attached to the fetched item before the item
                // is shown in the view.
                workpaperItem.SheetName = new SheetName
                {
                    Id = sheetId,
                    Name = ws.Name
                };

                var workpaperItemView = new WorkpaperItemView(workpaperItem, wb) { ShowInTaskbar = true, Topmost = true };
                workpaperItemView.ShowDialog();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error editing workpaper item");
                e.Show();
            }
            finally
            {
                ComHelper.ReleaseCom(ref wb, "wb", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        /// <summary>
        /// Opens the item manager for the workbook, narrowed to sheetId when one is given.
        /// </summary>
        internal static void ManageWorkpaperItems(Workbook workbook, string sheetId = null)
        {
            try
            {
                var containerView = new WorkpaperItemsWindow(workbook, sheetId) { ShowInTaskbar = true };
                containerView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
        }

        /// <summary>
        /// Chooses how to open the item manager from the clicked cell: on Index it follows the
        /// row's record; on any other sheet it opens the items of that sheet.
        /// </summary>
        internal static void ManageWorkpaperItems(Range target)
        {
            var ws = target.Parent as Worksheet;
            if (ws == null)
                return;

            Workbook wb = ws.Parent as Workbook;

            Worksheet gotoSheet = null;
            try
            {
                if (ws.Name == "Index")
                {
                    var workpapers = new WorkpaperRecordRepository(ws);
                    var workpaper = workpapers.ReadFromRow(target.Row, true);

                    if (workpaper.WPType.GetRefFromType() == ReferenceType.Worksheet)
                    {
                        // If a worksheet-type record's sheet is no longer in the workbook, the
                        // manager still opens by the record's Ref so the items can be reached.
                        gotoSheet = wb.GetSheetFromId(workpaper.Ref);
                        if (gotoSheet == null)
                        {
                            ManageWorkpaperItems(wb, workpaper.Ref);
                            return;
                        }
                        ManageWorkpaperItems(gotoSheet);
                    }
                    else
                    {
                        // Records that do not point to a worksheet open the manager by their Ref
                        // within the workbook.
                        ManageWorkpaperItems(wb, workpaper.Ref);
                    }
                }
                else
                {
                    ManageWorkpaperItems(ws);
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // COM failures are wrapped in a plain Exception with a user-facing message and the
                // COM error kept as the inner exception, to be shown by the caller.
                throw new Exception("Unable to find related workpaper items.", e);
            }
            finally
            {
                ComHelper.ReleaseCom(ref gotoSheet, "gotoSheet", true);
                ComHelper.ReleaseCom(ref wb, "wb", true);
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        /// <summary>
        /// Opens the item manager for one sheet; a null sheet does nothing.
        /// </summary>
        internal static void ManageWorkpaperItems(Worksheet worksheet)
        {
            if (worksheet == null)
                return;

            try
            {
                var containerView = new WorkpaperItemsWindow(worksheet) { ShowInTaskbar = true };
                containerView.ShowDialog();
            }
            catch (Exception e)
            {
                e.Show();
            }
        }

        /// <summary>
        /// Opens the ledger for the balance or comparative balance selected on a trial-balance line
        /// of the Index sheet.
        /// </summary>
        internal static async Task ViewLedger()
        {
            if (await AppState.Login(false) == false)
            {
                MessageBox.Show(@"Please login prior to performing this action.");
                return;
            }

            var excelApp = AddinModule.CurrentInstance.ExcelApp;
            var wb = excelApp.ActiveWorkbook;
            object sheetObject = excelApp.ActiveSheet;
            Range cell = null;

            try
            {

                var ws = sheetObject as Worksheet;
                if (ws == null)
                {
                    return;
                }

                if (ws.Name != "Index")
                {
                    MessageBox.Show(@"You can only view the ledger from the index workbook.");
                    return;
                }

                cell = excelApp.ActiveCell;
                // Count above 1 means a multi-cell selection, which is refused.
                if (cell == null || cell.Count != 1)
                {
                    MessageBox.Show(@"Please select a single cell.");
                    return;
                }

                var indexColumnInfo = RangeUtils.GetColumnInfo(ws);
                var balanceColumn = RangeUtils.GetColumnInt(indexColumnInfo, "Balance");
                var comparativesColumn = RangeUtils.GetColumnInt(indexColumnInfo, "Comparatives");
                var sortIdColIndex = RangeUtils.GetColumnInt(indexColumnInfo, "SortId");
                var formattingColumn = RangeUtils.GetColumnInt(indexColumnInfo, "Formatting");

                // SortId and Formatting are required to identify the line; the Balance and
                // Comparatives columns are optional, but one of them must hold the selected cell.
                if (!sortIdColIndex.HasValue || !formattingColumn.HasValue)
                {
                    MessageBox.Show(@"The index is missing required system columns.");
                    return;
                }

                var isBalanceSelected = balanceColumn.HasValue && cell.Column == balanceColumn.Value;
                var isComparativesSelected = comparativesColumn.HasValue && cell.Column == comparativesColumn.Value;

                if (!isBalanceSelected && !isComparativesSelected)
                {
                    MessageBox.Show(@"Please select the balance (or comparative balance) that you wish to view the ledger for.");
                    return;
                }

                string lineId = null;
                string lineFormatting = null;
                Range idRange = null;
                Range formatRange = null;

                try
                {
                    // The line id and its formatting code come from the SortId and Formatting
                    // columns of the selected row.
                    idRange = ws.Cells[cell.Row, sortIdColIndex.Value] as Range;
                    formatRange = ws.Cells[cell.Row, formattingColumn.Value] as Range;
                    lineId = idRange?.Value2?.ToString();
                    lineFormatting = formatRange?.Value2?.ToString();
                }
                finally
                {
                    ComHelper.ReleaseCom(ref formatRange, "formatRange", true);
                    ComHelper.ReleaseCom(ref idRange, "idRange", true);
                }

                // Only rows whose formatting code starts with FormatRow.LinePrefix are ledger
                // lines. An empty Formatting cell makes StartsWith throw, and that ends in the
                // catch below with the generic message.
                if (string.IsNullOrEmpty(lineId) || !lineFormatting.StartsWith(FormatRow.LinePrefix))
                {
                    MessageBox.Show(@"We cannot view the ledger for this kind of account.");
                    return;
                }

                // The view is told whether the comparative column was chosen, so it shows the
                // matching ledger.
                var view = new LedgerView(lineId, isComparativesSelected) { ShowInTaskbar = true };
                view.ShowDialog();
            }
            catch (Exception e)
            {
                Log.Error(e, "There was an issue retrieving ledger balances");
                MessageBox.Show("There was an issue retrieving ledger balances");
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheetObject, "sheetObject", false);
                ComHelper.ReleaseCom(ref cell, "activeCell", false);
                ComHelper.ReleaseCom(ref wb, "activeWorkbook", false);
            }
        }

        /// <summary>
        /// This method performs actions required when resetting a workpaper as a starter.
        /// </summary>
        internal static void ResetAsStarter()
        {
            try
            {
                var activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                Worksheet statusLogWorksheet = null;
                Worksheet itemCountWorksheet = null;
                Worksheet homeWorksheet = null;
                Worksheet indexWorksheet = null;
                Worksheet summaryWorksheet = null;
                try
                {
                    //Method to remove current workpaperId AKA make workpaper a starter
                    WorkpaperService.RemoveWorkpaperId(activeWorkbook);

                    //0 out StatusLog
                    statusLogWorksheet = activeWorkbook.GetSheetFromName("HNSW_StatusLog");
                    if (statusLogWorksheet != null)
                    {
                        statusLogWorksheet.DeleteWorksheetRows(1);
                    }

                    //0 out Items Count Sheet
                    itemCountWorksheet = activeWorkbook.GetSheetFromName("HNSW_ItemsCount");
                    if (itemCountWorksheet != null)
                    {
                        itemCountWorksheet.DeleteWorksheetRows(1);
                    }

                    indexWorksheet = activeWorkbook.GetSheetFromName("Index");
                    if (indexWorksheet != null)
                    {
                        // Excel's DisplayHeadings applies only to the active sheet of the window,
                        // so each sheet is activated before headings are turned off.
                        indexWorksheet.Activate();
                    }

                    AddinModule.CurrentInstance.ExcelApp.ActiveWindow.DisplayHeadings = false;

                    //Remove Client Details and staff
                    homeWorksheet = activeWorkbook.GetSheetFromName("Home");
                    if (homeWorksheet != null)
                    {
                        // Home is unprotected so the named ranges below can be cleared, then
                        // protected again after the cursor is placed on Cl_Name.
                        homeWorksheet.Unprotect();
                    }

                    if (homeWorksheet != null)
                    {
                        homeWorksheet.Activate();
                    }

                    AddinModule.CurrentInstance.ExcelApp.ActiveWindow.DisplayHeadings = false;

                    // Staff fields are set to empty strings, while the connection fields are set
                    // to null; both leave the cells with no usable value.
                    RangeUtils.UpdateRange(activeWorkbook, "Firm_Name", string.Empty, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Firm_PartnerId", string.Empty, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Firm_ReviewerId", string.Empty, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Firm_PreparerId", string.Empty, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Cl_FileId", null, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Cl_SoftwareUsername", null, UpdateValueType.Value);
                    RangeUtils.UpdateRange(activeWorkbook, "Cl_SoftwarePassword", null, UpdateValueType.Value);

                    var clNameRange = RangeUtils.GetNamedRange(activeWorkbook, "Cl_Name");
                    try
                    {
                        if (clNameRange != null)
                        {
                            // Goto selects the client name cell, so the next user lands on it.
                            AddinModule.CurrentInstance.ExcelApp.Goto(clNameRange);
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref clNameRange, "range", true);
                    }

                    // Home is protected at this point whether or not it was protected before the
                    // reset.
                    if (homeWorksheet != null)
                        homeWorksheet.Protect();

                    //Delete Summary
                    try
                    {
                        // A failure clearing the summary sheet is ignored, so the reset still
                        // reports success.
                        summaryWorksheet = activeWorkbook.GetSheetFromName("HNSW_Summary");
                        if (summaryWorksheet != null)
                            summaryWorksheet.DeleteWorksheetRows(1);
                    }
                    catch
                    {
                        //ignored
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref summaryWorksheet, "summary", false);
                    ComHelper.ReleaseCom(ref statusLogWorksheet, "log", false);
                    ComHelper.ReleaseCom(ref itemCountWorksheet, "itemsCount", false);
                    ComHelper.ReleaseCom(ref homeWorksheet, "home", false);
                    ComHelper.ReleaseCom(ref indexWorksheet, "index", false);
                    ComHelper.ReleaseCom(ref activeWorkbook, "activeWorkbook", true);
                }

                // The success message is only shown after the inner finally has released every
                // sheet and the workbook.
                MessageBox.Show("Successfully reset this workbook as a starter. Press this button again if you open the workbook prior to uploading to the website.", "Success");
            }
            catch (Exception e)
            {
                Log.Error(e, "A problem occurred when resetting to starter");
                MessageBox.Show("Sorry, a problem occurred! " + e.Message, "Error");
            }
        }

        /// <summary>
        /// Resets a single-sheet template: removes its sheet id, places the cursor on Tm_Status or
        /// A1, and protects the sheet.
        /// </summary>
        internal static void ResetTemplate()
        {
            try
            {
                var activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                Worksheet singleSheet = null;
                Range statusRange = null;

                try
                {
                    // Sheets.Count includes hidden sheets, so any extra sheet, hidden or not,
                    // stops the reset.
                    if (activeWorkbook.Sheets.Count > 1)
                    {
                        MessageBox.Show("There is more than one sheet in this workbook, please delete all other sheets (including hidden ones) before trying to reset this again.");
                        return;
                    }

                    singleSheet = activeWorkbook.Worksheets[1] as Worksheet;

                    if (singleSheet == null)
                        return;
                    
                    singleSheet.Unprotect();
                    // Removing the sheet id lets the sheet be treated as new when it is next
                    // added.
                    singleSheet.DeleteSheetId();

                    statusRange = RangeUtils.GetNamedRange(singleSheet, "Tm_Status");
                    if (statusRange != null)
                    {
                        AddinModule.CurrentInstance.ExcelApp.Goto(statusRange);
                    }
                    else
                    {
                        AddinModule.CurrentInstance.ExcelApp.Goto("A1");
                    }
                    
                    // The sheet is protected at the end whether or not it was protected on entry.
                    singleSheet.ProtectSheet();
                }
                finally
                {
                    ComHelper.ReleaseCom(ref singleSheet, "sheet", false);
                    ComHelper.ReleaseCom(ref activeWorkbook, "activeWorkbook", true);
                }

                MessageBox.Show("Successfully reset this workbook as a starter. Press this button again if you open the workbook prior to uploading to the website.", "Success");
            }
            catch (Exception e)
            {
                Log.Error(e, "A problem occurred when resetting to starter");
                MessageBox.Show("Sorry, a problem occurred! " + e.Message, "Error");
            }
        }

        /// <summary>
        /// There is a range on the sheet with the name 'Closing_Balance', this will be adjusted to be 0 by adjusting the named range 'Int_Rate'
        /// </summary>
        public static void CalculateLoan(Range target)
        {
            if (target == null)
                return;

            // The sheet is unprotected outside the try, and the outer finally protects it whether
            // or not it was protected on entry.
            var ws = target.Worksheet;
            if (ws.ProtectContents)
            {
                ws.Unprotect();
            }

            using (new ExcelUiPauser().Pause())
            {
                try
                {

                    Range balRange = null;
                    Range intRange = null;
                    try
                    {
                        balRange = RangeUtils.GetNamedRange(ws, "Closing_Balance");
                        if (balRange == null)
                        {
                            throw new ArgumentException(
                                "Requires a named range for this worksheet called 'Closing_Balance'");
                        }

                        intRange = RangeUtils.GetNamedRange(ws, "Int_Rate");
                        if (intRange == null)
                        {
                            throw new ArgumentException("Requires a named range for this worksheet called 'Int_Rate'");
                        }

                        // Int_Rate is set to 0 first, so GoalSeek always starts from the same
                        // point.
                        intRange.Value2 = 0;

                        // GoalSeek changes Int_Rate until Closing_Balance evaluates to 0; missing
                        // named ranges raise ArgumentException, whose message is shown without
                        // logging.
                        balRange.GoalSeek(0, intRange);
                    }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show("Sorry, unable to calculate the interest rate. " + ex.Message);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Sorry, unable to calculate the interest rate. " + e.Message);
                        Log.Error(e, "Error in user actions while calculating loan");
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref balRange, "balRange", true);
                        ComHelper.ReleaseCom(ref intRange, "intRange", true);
                    }

                    // After the goal seek, rows are hidden or shown from the text in the Hide
                    // column, because the new rate can change those flags.
                    var hideCol = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(ws), "Hide");

                    if (!hideCol.HasValue) return;

                    var ur = ws.UsedRange;
                    try
                    {
                        // The last used row is the first used row plus the row count minus 1; a
                        // used range starting at row 3 with 10 rows gives 12.
                        var last = ur.Row + ur.Rows.Count - 1;

                        // The loop starts at row 2, so row 1 is never hidden here.
                        for (var row = 2; row <= last; row++)
                        {
                            var hr = ws.Cells[row, hideCol] as Range;
                            try
                            {
                                // Each row is hidden when its Hide cell reads "true" in any letter
                                // case, and shown otherwise, including when the cell is empty.
                                if (hr != null) hr.EntireRow.Hidden = hr.Value2 != null && hr.Value2.ToString().ToLower() == "true";
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref hr, "hideRange", true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Error in user actions whilst calculating loan with hidden row change.");
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref ur, "usedRange", true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error calculating loan");
                }
                finally
                {
                    ws.ProtectSheet();
                    ComHelper.ReleaseCom(ref ws, "ws", true);
                }
            }
        }

        /// <summary>
        /// Sets row visibility from the BF_Hide column while keeping collapsed roll-up blocks
        /// hidden.
        /// </summary>
        public static void ShowHideRows(Range target)
        {
            if (target == null)
                return;

            var ws = target.Worksheet;
            var wasProtected = ws.ProtectContents;
            if (wasProtected)
            {
                ws.Unprotect();
            }

            var rows = GetNamedRangeRows(ws);
            var starts = rows.Where(r => r.Name.StartsWith("Tm_StartRollUp"));
            var ends = rows.Where(r => r.Name.StartsWith("Tm_EndRollUp"));
            // Start and end markers are paired in row order, the first start with the first end;
            // Zip stops at the shorter list, and only blocks whose start row is hidden, that is
            // collapsed, are kept.
            var rollUps = starts.Zip(ends, (s, e) => new RowGroup(s.Row, e.Row, s.Hidden)).Where(r => r.Hide).ToList();

            using (new ExcelUiPauser().Pause())
            {

                try
                {
                    var hideCol = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(ws), "BF_Hide");

                    // This return inside the try still runs the finally, which protects the sheet
                    // again if needed.
                    if (!hideCol.HasValue) return;

                    var ur = ws.UsedRange;
                    try
                    {
                        var last = ur.Row + ur.Rows.Count - 1;
                        for (var row = 2; row <= last; row++)
                        {
                            var hideRange = ws.Cells[row, hideCol] as Range;
                            try
                            {
                                //must ensure that true/false are non native excel bools
                                if (hideRange?.Value2 != null &&
                                    hideRange.Value2.ToString().ToLower() == "true")
                                    hideRange.EntireRow.Hidden = true;
                                // Text "true" always hides a row, while "false" shows it only
                                // outside every collapsed roll-up block; any other value leaves
                                // the row as it is.
                                if (hideRange?.Value2 != null && hideRange.Value2.ToString().ToLower() == "false" &&
                                    !rollUps.Any(x => hideRange.Row >= x.StartRow && hideRange.Row <= x.EndRow))
                            {
                                hideRange.EntireRow.Hidden = false;
                            }
                        }
                        finally
                            {
                                ComHelper.ReleaseCom(ref hideRange, "hideRange", true);
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref ur, "usedRange", true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error in user actions while showing/hiding rows");
                }
                finally
                {
                    if (wasProtected)
                    {
                        ws.ProtectSheet();
                    }
                    ComHelper.ReleaseCom(ref ws, "ws", true);
                }
            }
        }

        /// <summary>
        /// Sets column visibility from text flags in row 1 of the sheet.
        /// </summary>
        public static void ShowHideColumns(Range target)
        {
            if (target == null)
                return;

            var ws = target.Worksheet;
            var wasProtected = ws.ProtectContents;
            if (wasProtected)
            {
                ws.Unprotect();
            }
            using (new ExcelUiPauser().Pause())
            {
                try
                {
                    const int settingsRow = 1;
                    var ur = ws.UsedRange;
                    try
                    {
                        var last = ur.Column + ur.Columns.Count - 1;

                        // Column 1 is never changed, and the loop stops at the last used column.
                        for (var column = 2; column <= last; column++)
                        {
                            var hideRange = ws.Cells[settingsRow, column] as Range;
                            try
                            {
                                // Only "true" and "false", in any letter case, change a column;
                                // blank or other values leave it as it is.
                                switch (hideRange?.Value2?.ToString()?.ToLower())
                                {
                                    case "true":
                                        hideRange.EntireColumn.Hidden = true;
                                        break;
                                    case "false":
                                        hideRange.EntireColumn.Hidden = false;
                                        break;
                                }
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref hideRange, "hideRange", true);
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref ur, "usedRange", true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error in user actions while showing/hiding columns");
                }
                finally
                {
                    if (wasProtected)
                    {
                        ws.ProtectSheet();
                    }
                    ComHelper.ReleaseCom(ref ws, "ws", true);
                }
            }
        }

        /// <summary>
        /// Applies both row and column flags; the used range only supplies the worksheet, since
        /// both methods read target.Worksheet and scan from row or column 2 themselves.
        /// </summary>
        public static void ShowHideRowsAndColumns(this Worksheet ws)
        {
            var ur = ws.UsedRange;
            try
            {
                ShowHideRows(ur);
                ShowHideColumns(ur);
            }
            finally
            {
                ComHelper.ReleaseCom(ref ur, "usedRange", true);
            }
        }

        /// <summary>
        /// Draws a thin continuous border in a status colour around the range; an unknown type
        /// returns without formatting.
        /// </summary>
        internal static void FormatCellAs(Range range, string type)
        {
            Worksheet ws = null;
            var wasProtected = false;
            try
            {
                ws = range.Parent as Worksheet;

                if (ws == null)
                    return;

                wasProtected = ws.ProtectContents;
                if (wasProtected)
                {
                    ws.Unprotect();
                }

                Color colour;
                // Each of the three type strings maps to a fixed RGB border colour.
                switch (type)
                {
                    case "Reviewed":
                        colour = Color.FromArgb(112, 173, 71);
                        break;
                    case "Ready":
                        colour = Color.FromArgb(255, 192, 0);
                        break;
                    case "Rework":
                        colour = Color.FromArgb(192, 0, 0);
                        break;
                    default:
                        return;
                }

                var f = new Formatting();
                f.ApplyBorder(range, Pos.All, XlLineStyle.xlContinuous, colour, XlBorderWeight.xlThin);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error Formatting cells as");
            }
            finally
            {
                // Protection is put back only when it was on at entry; the earlier return for an
                // unknown type also passes through here.
                if (ws != null && wasProtected)
                {
                    ws.ProtectSheet();
                }
                ComHelper.ReleaseCom(ref ws, "ws", true);
            }
        }

        internal static async Task GenerateIndex()
        {
            if (await AppState.Login(false) == false)
            {
                return;
            }

            // Asks for confirmation because generating adds an index record for every available
            // worksheet; any answer other than Yes does nothing.
            var result = MessageBox.Show(
                "This action will insert a record into your index for every worksheet available for this product, are you sure you want to proceed?",
                "Confirm",
                System.Windows.Forms.MessageBoxButtons.YesNo);

            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                using (new ExcelUiPauser().Pause())
                {
                    // The generator runs inside the loader with Excel's screen updating paused for
                    // the whole run.
                    UIUtils.RunLoader(() =>
                    {
                        var generator = new GenerateIndexUtility();
                        generator.GenerateIndex();
                    }, "Generate Index");
                }
            }
        }

        /// <summary>
        /// Rewrites the hidden Taxonomy sheet with the rows fetched during a trial-balance refresh.
        /// </summary>
        private static void UpdateTaxonomy(List<TaxonomyReportRow> taxonomyRows, Workbook workbook)
        {
            Worksheet taxonomySheet = null;
            try
            {
                // When AddBlankSheet returns false, the sheet it handed back is deleted and
                // AddBlankSheet runs again, so the repository writes into a freshly added hidden
                // sheet.
                if (!SheetUtils.AddBlankSheet(workbook, "Taxonomy", XlSheetVisibility.xlSheetHidden, out taxonomySheet))
                {
                    taxonomySheet.Delete();
                    SheetUtils.AddBlankSheet(workbook, "Taxonomy", XlSheetVisibility.xlSheetHidden, out taxonomySheet);
                }

                Log.Debug("[Taxonomy] Retrieve taxonomy repository");
                var taxonomyRepository = new Repositories.TaxonomyReportRowRepository(taxonomySheet);
                taxonomyRepository.RefreshTaxonomy(taxonomyRows);
            }
            finally
            {
                ComHelper.ReleaseCom(ref taxonomySheet, "taxonomyWorksheet", true);
            }
        }

        /// <summary>
        /// Runs the commands named in a hyperlink against the sheet's own index record and
        /// template.
        /// </summary>
        internal static async Task RunGoCommands(Range target, string hyperlinkName)
        {
            Log.Debug("Run Go Commands");
            Worksheet index = null;

            var ws1 = target?.Worksheet;
            var wb = ws1?.Parent as Workbook;

            try
            {
                // A name such as "Go.CmdA.CmdB" splits on '.' and drops its first part, leaving
                // the commands CmdA and CmdB.
                var commands = hyperlinkName.Split('.').Skip(1).ToList();

                index = wb.GetSheetFromName("Index");
                using (var wsModels = new WorkpaperRecordRepository(index))
                {
                    var workpapers = wsModels.ReadAll(false);
                    var sheetId = ws1.GetSheetId();
                    // The sheet's record is the Index record whose Ref equals this sheet's id and
                    // that names a template; without one, or without a matching template, no
                    // command runs and no message is shown.
                    var workpaper = workpapers.FirstOrDefault(r => (r.Ref == sheetId) && !string.IsNullOrEmpty(r.Template));

                    if (workpaper != null)
                    {
                        var template = AppState.TemplatesHouse.Worksheets
                            .FirstOrDefault(s => s.TemplateId == workpaper.Template);

                        if (template != null)
                        {
                            await ImportService.RunCommands(new WorkpaperSelectionResult(target) { 
                                TemplateDetailedWorkpaper = template, 
                                WorkpaperType = WorkpaperType.Worksheet, 
                                WorkpaperRecord = workpaper 
                            }, ws1, commands);
                        }
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref index, "index", true);
                ComHelper.ReleaseCom(ref ws1, "ws", true);
                ComHelper.ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// Hides or shows whole rows from startRow to endRow inclusive in one call.
        /// </summary>
        internal static void SetRowsHidden(Worksheet sheet, int startRow, int endRow, bool hide)
        {
            Range rng = null;
            Range rngRows = null;
            try
            {
                // The address is built as "start:end", e.g. "12:20", which selects every column of
                // rows 12 to 20.
                rng = sheet.Range[string.Format("{0}:{1}", startRow, endRow)];
                rngRows = rng.Rows;
                rngRows.EntireRow.Hidden = hide;
            }
            finally
            {
                ComHelper.ReleaseCom(ref rng, "RollUpRange", true);
                ComHelper.ReleaseCom(ref rngRows, "RollUpRangeRows", true);
            }
        }

        /// <summary>
        /// Splits rows startRow to endRow into consecutive runs that share the same BF_Hide flag,
        /// each run marked with whether it should stay hidden.
        /// </summary>
        internal static List<RowGroup> GetRowGroups(Worksheet sheet, int startRow, int endRow, int bfHideColumn)
        {
            var res = new List<RowGroup>();
            for (var row = startRow; row <= endRow; row++)
            {
                var hideRange = sheet.Cells[row, bfHideColumn] as Range;
                try
                {
                    var group = res.LastOrDefault();
                    // Only the text "true", in any letter case, counts as hidden; empty or other
                    // values join the shown runs.
                    if (hideRange != null && hideRange.Value2 != null && hideRange.Value2.ToString().ToLower() == "true")
                    {
                        // A row extends the last run when its flag matches, or starts a new
                        // one-row run otherwise. With flags true, true, blank, true, false on rows
                        // 10 to 14, the runs are 10-11 hidden, 12 shown, 13 hidden and 14 shown.
                        if (group != null && group.Hide)
                            group.EndRow = row;
                        else
                            res.Add(new RowGroup(row, row, true));
                    }
                    else
                    {
                        if (group != null && !group.Hide)
                            group.EndRow = row;
                        else
                            res.Add(new RowGroup(row, row, false));
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref hideRange, "hideRange", true);
                }
            }
            return res;
        }

        /// <summary>
        /// Lists the sheet's own names with the row and hidden state of each, sorted by row, for
        /// the roll-up lookups.
        /// </summary>
        private static List<RangeRows> GetNamedRangeRows(Worksheet sheet)
        {
            var res = new List<RangeRows>();

            var names = sheet.Names;
            try
            {
                for (var i = 0; i < names.Count; i++)
                {
                    var name = names.Item(i + 1);
                    Range rng = null;
                    try
                    {
                        // Names whose reference is not a range, or whose row state cannot be
                        // parsed, throw here and are skipped by the empty catch.
                        rng = name.RefersToRange;
                        res.Add(new RangeRows
                        {
                            Name = name.Name.Split('!').Last(),
                            Row = rng.Row,
                            Hidden = bool.Parse(rng.EntireRow.Hidden.ToString())
                        });
                    }
                    catch
                    {
                        // ignored
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref rng, "rng", true);
                        ComHelper.ReleaseCom(ref name, "name", true);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", true);
            }

            // Sorting by row lets the callers' FirstOrDefault pick the nearest marker and lets
            // ShowHideRows pair start and end markers in row order.
            return res.OrderBy(r => r.Row).ToList();
        }
    }
}
