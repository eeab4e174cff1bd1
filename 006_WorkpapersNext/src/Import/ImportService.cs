/*
 * Imports one worksheet from another Excel workbook into the workbook that owns a target sheet,
 * using COM interop. Import opens the source workbook and picks the sheet by its 1-based index. It
 * builds and cleanses a unique sheet name, then copies the sheet through
 * CopyWorksheetFromAnotherWorkbook, which places it after the last visible sheet and repairs
 * hyperlinks, status and validation lists. Import then purges named ranges that still point at the
 * source workbook, updates the workpaper record's Links, Ref and Title, and re-enters IFERROR
 * formulas. RunCommands is a separate awaited step that takes the returned sheet. Every COM object
 * these methods obtain is released in a finally block.
 */
using ExcelOld = Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import;

public static class ImportService
{
    /// <summary>
    /// Passed for optional COM parameters that are left at their defaults, such as the Before
    /// argument of Copy and the arguments of Close.
    /// </summary>
    static readonly object Missing = Type.Missing;

    /// <summary>
    /// Exceptions are logged, not thrown. The caller gets null if the failure happens before the
    /// copy, and otherwise gets whatever sheet was created. sheetCode stays empty or null unless a
    /// name was derived.
    /// </summary>
    public static ExcelOld.Worksheet Import(WorkpaperSelectionResult selectionResult, string filePath, out string sheetCode)
    {
        sheetCode = String.Empty;
        AppState.SetStatusBar("Copying worksheet...");   //Can potentially take quite a while for very large worksheets

        // Declared nullable outside the try so the finally block releases only the COM objects
        // that were actually acquired.
        ExcelOld.Workbook? wb = null;
        ExcelOld.Workbook? importWb = null;
        ExcelOld.Sheets? importWorkbookWorksheets = null;
        ExcelOld.Worksheet? importWs = null;
        ExcelOld.Worksheet? newWs = null;
        // Set by OpenWorkbook. It stops the finally block from closing a workbook the user already
        // had open.
        var importWbIsAlreadyOpened = false;

        try
        {
            wb = ((ExcelOld.Worksheet)selectionResult.TargetSheet).Parent as ExcelOld.Workbook;
            if (wb == null)
            {
                throw new Exception("Unable to access current workbook object");
            }

            var config = AppState.GetWorkbookConfig(wb);
            // The flag is raised across opening and activating workbooks and is always cleared in
            // the finally block.
            AddinModule.CurrentInstance.IgnoreActivate = true;
            importWb = WorkbookUtils.OpenWorkbook(AddinModule.CurrentInstance.ExcelApp, filePath, out importWbIsAlreadyOpened);
            importWorkbookWorksheets = importWb.Worksheets;
            // Opening the source workbook can shift focus to it. Activating the destination
            // workbook returns focus to it before the copy.
            wb.Activate();

            // Worksheet indexes are 1-based in Excel, so an unset index of 0 means the first
            // sheet.
            if (selectionResult.SheetIndexToImport == 0)
            {
                selectionResult.SheetIndexToImport = 1;
            }

            importWs = SheetUtils.GetSheetFromIndex(importWb, selectionResult.SheetIndexToImport);
            string? sheetCodeFromName = null;
            string newSheetName;
            try
            {
                var template = selectionResult.TemplateDetailedWorkpaper;
                // Prevents a doubled prefix. With Links "A1", a ShortName of "A1 Cash" gives an
                // empty prefix, while "Cash" gives "A1 Cash".
                var linkPrefix = template.ShortName.StartsWith(selectionResult.WorkpaperRecord.Links + " ") ? string.Empty : selectionResult.WorkpaperRecord.Links + " ";
                // From starter version 2.2 the template's DefaultWorksheetName is used as it
                // stands, and the Links prefix is ignored.
                var proposedSheetName = AppState.StarterVersion >= new Version(2, 2)
                    ? template.DefaultWorksheetName
                    : linkPrefix + template.ShortName;

                //Sheet name cannot exceed 31 characters
                proposedSheetName = CleanseSheetName(proposedSheetName);

                // GetUniqueSheetName can insert "-N" after the leading code, which lengthens the
                // name, so the result is cleansed and truncated again.
                newSheetName = GetUniqueSheetName(wb, proposedSheetName, out sheetCodeFromName);

                newSheetName = CleanseSheetName(newSheetName);
            }
            catch
            {
                // Any naming failure leaves the name null. CopyWorksheetFromAnotherWorkbook then
                // skips the rename and the copy keeps Excel's default name.
                newSheetName = null;
            }

            sheetCode = sheetCodeFromName;
            WorkbookUtils.RemoveOrphanedWorkbookNamedRanges(wb);
            newWs = CopyWorksheetFromAnotherWorkbook(wb, importWs, newSheetName);
            if (importWorkbookWorksheets.Count > 1)
            {
                // 1 because there will still be a Data tab left over
                PurgeNamedRangesByWorksheet(newWs, importWb.Name);
            }

            //Update links column in Index
            var index = SheetUtils.GetSheetFromName(wb, "Index");
            try
            {
                selectionResult.WorkpaperRecord.Links = Utils.GetLinksText(index, selectionResult.Section);
                // CreateSheetId runs before the title is set. At the end of this block Ref is
                // reassigned from GetSheetId, so that value is the one that remains.
                selectionResult.WorkpaperRecord.Ref = SheetUtils.CreateSheetId(newWs);
                
                //Treat the title separately to see if the sheet code has been prefixed
                if (String.IsNullOrEmpty(selectionResult.WorkpaperRecord.Title)
                    && String.IsNullOrEmpty(selectionResult.WorkpaperRecord.Notes))
                {
                    // Runs only when both Title and Notes are empty. The sheet code and a space
                    // are prefixed when a code exists, so code "APL-2" and template title
                    // "Planning" give "APL-2 Planning".
                    selectionResult.WorkpaperRecord.SetTitle(config.ApplicationType.Mode, 
                        (string.IsNullOrEmpty(sheetCode) ? string.Empty : sheetCode + " ") + ((WorkpaperRecordTemplateUltraLightDto)selectionResult.TemplateDetailedWorkpaper).Title);
                }

                selectionResult.WorkpaperRecord.Ref = SheetUtils.GetSheetId(newWs);
            }
            finally
            {
                // Released even if the record update throws. That exception then reaches the outer
                // catch, where it is logged.
                ComHelper.ReleaseCom(ref index, "index");
            }

            RecalculateIfErrorFormulas(newWs);
        }
        catch (Exception ex)
        {
            // Not rethrown, so a partly completed import returns silently apart from this log
            // entry.
            Log.Error(ex, "Error importing worksheet {TemplateId}", selectionResult.TemplateId);
        }
        finally
        {
            AddinModule.CurrentInstance.IgnoreActivate = false;

            // The source sheet is released before its workbook is closed. Close is passed false so
            // the source is closed without saving.
            ComHelper.ReleaseCom(ref importWs, "importWs");

            if (importWb != null)
            {
                if (!importWbIsAlreadyOpened)
                {
                    importWb.Close(false, Missing, Missing);
                }

                ComHelper.ReleaseCom(ref importWorkbookWorksheets, "importWorkbookWorksheets");
                ComHelper.ReleaseCom(ref importWb, "importWb");
            }

            ComHelper.ReleaseCom(ref wb, "wb");

            AppState.ClearStatusBar();
        }

        return newWs;
    }

    /// <summary>
    /// Removes the seven characters Excel does not allow in sheet names and truncates to 31
    /// characters. For example, "A1/B2: Cash [draft]" becomes "A1B2 Cash draft".
    /// </summary>
    private static string CleanseSheetName(string proposedName)
    {
        string cleansedName = proposedName.Replace(":", String.Empty).Replace("\\", String.Empty).Replace("/", String.Empty).Replace("?", String.Empty)
                                .Replace("*", String.Empty).Replace("[", String.Empty).Replace("]", String.Empty);
        if (cleansedName.Length > 31)
        {
            return cleansedName.Substring(0, 31);
        }

        return cleansedName;
    }

    /// <summary>
    /// The code is the leading run of 1 to 4 word characters before the first whitespace. A name
    /// without one is returned unchanged with an empty newCode. A name not yet used in the workbook
    /// keeps its code as newCode.
    /// </summary>
    private static string GetUniqueSheetName(ExcelOld.Workbook wb, string proposedName, out string newCode)
    {
        newCode = String.Empty;
        var match = Regex.Match(proposedName, @"^\w{1,4}\s");
        if (!match.Success)
        {
            return proposedName;
        }

        var code = match.Value.TrimEnd();

        try
        {
            var nameCollection = SheetUtils.GetSheetNames(wb).ToList();

            // See if there is already a sheet with the name we want to use.
            var exists = nameCollection.Any(n => n.Name == proposedName);
            
            // The name already exists and starts with code, so the filtered sequence is never
            // empty and Last cannot throw here. GetCodeOrder decides which coded sheet counts as
            // the last one.
            if(exists)
            {
                // Find sheets with code prefix
                var lastCodedSheet = nameCollection.Where(n => n.Name.StartsWith(code))
                    .OrderBy(n => n.GetCodeOrder())
                    .Last();
                
                // If a sheet already exists with a code starting with the one we want to use, append or increment a number on the end.
                // E.g. If APL 800-2 already exists on the workbook, try to import APL 800-3, and if that exists, then APL 800-4, etc.
                var lastSheetCode = Regex.Match(lastCodedSheet.Name, @"^\w{1,4}\-\d*\s");
                // With proposed "APL 800 Audit" and last coded sheet "APL-3 800 Audit", the regex
                // matches "APL-3 " and the trailing "3" parses. That gives "-4", so the result is
                // "APL-4 800 Audit". A last sheet with no numeric suffix yields "-2".
                var code2 = "-2";
                if (lastSheetCode.Success && Int32.TryParse(Regex.Match(lastSheetCode.Value.TrimEnd(' '), @"[^ -]*$").Value, out var count))
                {
                    code2 = "-" + (count + 1);
                }
                
                newCode = code + code2;
                return proposedName.Insert(code.Length, code2);
            }

            newCode = code;
            return proposedName;
            
        }
        catch (Exception ex)
        {
            // On failure the proposed name is returned unchanged and newCode stays empty.
            Log.Error(ex, "Error determining unique sheet name");
            return proposedName;
        }
    }

    /// <summary>
    /// Unlike Import, exceptions from the commands propagate to the caller. The status bar is still
    /// cleared and the COM references are still released. A null commandNames is passed through to
    /// RunImportCommands unchanged.
    /// </summary>
    public static async Task RunCommands(WorkpaperSelectionResult selectionResult, ExcelOld.Worksheet ws, List<string>? commandNames = null)
    {
        AppState.SetStatusBar("Importing worksheet data...");  // This can take a long time for very large worksheets and many commands

        ExcelOld.Workbook wb = ((ExcelOld.Worksheet)ws).Parent as ExcelOld.Workbook;
        ExcelOld.Worksheet index = SheetUtils.GetSheetFromName(wb, "Index");
        var config = AppState.GetWorkbookConfig(wb);

        try
        {
            // The runner receives the workbook's Index sheet, the imported sheet and the workbook
            // config.
            var commandRunner = new CommandRunner(index, ws, config, Log.Logger);
            await commandRunner.RunImportCommands(selectionResult, commandNames);
        }
        finally 
        {
            ComHelper.ReleaseCom(ref wb, "wb");
            ComHelper.ReleaseCom(ref index, "index");

            AppState.ClearStatusBar();
        }
    }

    /// <summary>
    /// Throws on invalid input or a failed copy, after releasing any sheet it already obtained.
    /// Post-processing failures are only logged. A protected source sheet is unprotected so it can
    /// be copied, and protection is applied to the copy at the end.
    /// </summary>
    public static ExcelOld.Worksheet CopyWorksheetFromAnotherWorkbook(ExcelOld.Workbook wb, ExcelOld.Worksheet importWs, string? newWorksheetName = null, bool hideNewSheet = false)
    {
        ExcelOld.Worksheet newWs = null;
        try
        {
            if (importWs == null)
            {
                throw new ArgumentException("The import failed, no worksheet was selected");
            }

            bool protectContents = importWs.ProtectContents;
            if (protectContents)
            {
                importWs.Unprotect(Type.Missing);
            }

            // find index of First visible sheet (all templates have some visible) that will be where we import the new sheet
            if (!GetInsertIndex(wb, out int insertIndex) || insertIndex == 0)
            {
                throw new Exception("All sheets are hidden, cannot work out where to add the new sheet.");
            }

            // insertIndex is the position of the last visible sheet. Copying after it puts the new
            // sheet at insertIndex + 1.
            var importAfterSheet = SheetUtils.GetSheetFromIndex(wb, insertIndex);
            try
            {
                // Copy with an After argument and no Before argument places the copy immediately
                // after importAfterSheet in the destination workbook.
                importWs.Copy(Missing, importAfterSheet);
                newWs = SheetUtils.GetSheetFromIndex(wb, insertIndex + 1);
            }
            finally
            {
                ComHelper.ReleaseCom(ref importAfterSheet, "insertAfterSheet");
            }

            if (newWs == null)
            {
                throw new Exception("Unable to access inserted worksheet");
            }

            // A hidden source sheet produces a hidden copy, and that case is rejected rather than
            // imported.
            if (newWs.Visible != ExcelOld.XlSheetVisibility.xlSheetVisible)
            {
                throw new Exception("Unable to successfully import hidden worksheet.");
            }

            if (!String.IsNullOrWhiteSpace(newWorksheetName))
            {
                // A blank or null name keeps the default name Excel gave the copy.
                newWs.Name = newWorksheetName;
            }

            try
            {
                newWs.Visible = ExcelOld.XlSheetVisibility.xlSheetVisible;
                CleanHyperlinks(newWs);
                SetInitialStatus(newWs, wb);
                
                // Refreshes each template range's validation list from the named workbook list.
                // Only the status list passes true.
                RangeUtils.RefreshValidationRange(newWs, "Tm_Status", "StatusDescriptions", true);
                RangeUtils.RefreshValidationRange(newWs, "Tm_CategoryList", "CategoryList", false);
                RangeUtils.RefreshValidationRange(newWs, "Tm_ListRoles", "ListRoles", false);
                RangeUtils.RefreshValidationRange(newWs, "Tm_ListTeamMembers", "ListTeamMembers", false);
            }
            catch (Exception ex)
            {
                //Don't prevent import if this fails
                Log.Error(ex, "Error doing post processing of imported worksheet");
            }

            // Calculation is enabled and run before the sheet is protected or hidden.
            newWs.EnableCalculation = true;
            newWs.Calculate();

            if (protectContents)
            {
                SheetUtils.ProtectSheet(newWs);
            }

            if (hideNewSheet)
            {
                newWs.Visible = ExcelOld.XlSheetVisibility.xlSheetHidden;
            }

            return newWs;
        }
        catch (Exception)
        {
            // Releases the partly created sheet, then rethrows so callers such as Import see the
            // failure.
            ComHelper.ReleaseCom(ref newWs, "newWs", false);
            throw;
        }
    }

    /// <summary>
    /// Scans from the last sheet toward the first and returns the position of the first visible one
    /// it meets. With sheets 1 and 2 visible and sheet 3 hidden, the index is 2. It returns false
    /// with index 0 when no sheet is visible.
    /// </summary>
    private static bool GetInsertIndex(ExcelOld._Workbook workbook, out int index)
    {
        var worksheets = workbook.Worksheets;
        try
        {
            for (var i = worksheets.Count; i > 0; i--)
            {
                object worksheetObject = worksheets[i];
                try
                {
                    var sheet = worksheetObject as ExcelOld.Worksheet;
                    // Objects that are not worksheets cast to null and are skipped like hidden
                    // sheets.
                    if (sheet?.Visible != ExcelOld.XlSheetVisibility.xlSheetVisible)
                    {
                        continue;
                    }

                    index = i;
                    return true;
                }
                finally
                {
                    ComHelper.ReleaseCom(ref worksheetObject, "worksheetObject");
                }
            }

            index = 0;
            return false;
        }
        finally
        {
            ComHelper.ReleaseCom(ref worksheets, "worksheets");
        }
    }

    private static void SetInitialStatus(ExcelOld.Worksheet sheet, ExcelOld.Workbook workbook)
    {
        // Set to 'Select status'
        var newValue = RangeUtils.GetRangeValue(workbook, "StatusDescriptions");
        // The comparison is exact and case-sensitive. When StatusDescriptions holds any other
        // value, Tm_Status is left untouched.
        if (newValue == "Select Status")
        {
            RangeUtils.UpdateRange(sheet, "Tm_Status", newValue);
        }
    }

    private static void CleanHyperlinks(ExcelOld.Worksheet sheet)    //After a worksheet/workbook is copied, the hyperlinks remain in tact but are no longer valid and reference the original worksheet. Change to new.
    {
        var hyperlinks = sheet.Hyperlinks;
        try
        {
            // The loop counts from 0 while the COM collection is 1-based, so the hyperlinks are
            // read as items 1 through Count.
            for (var i = 0; i < hyperlinks.Count; i++)
            {
                var link = hyperlinks[i + 1];
                try
                {
                    if (link.SubAddress is not null)
                    {
                        // Get just the reference part of the SubAddress
                        try
                        {
                            var referenceParts = link.SubAddress.Split('!');
                            // Only a SubAddress with exactly one "!" is rewritten. For example,
                            // "'Old'!B4" becomes "'APL 800'!B4" on the copy. Addresses with no "!"
                            // or with several are kept as they are.
                            if (referenceParts.Length == 2)
                            {
                                link.SubAddress = "'" + sheet.Name + "'!" + referenceParts.Last();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Clean Hyperlinks: Error cleaning {SubAddress}", link.SubAddress);
                            continue;
                        }
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref link, "hyperlink");
                }
            }
        }
        finally
        {
            ComHelper.ReleaseCom(ref hyperlinks, "hyperlinks");
        }
    }

    /// <summary>
    /// Purges names in workbook scope. PurgeNamedRangesByWorksheet does the same for names scoped
    /// to one sheet.
    /// </summary>
    public static void PurgeNamedRangesByWorkbook(ExcelOld._Workbook workbook, string oldWorkbookName)
    {
        var names = workbook.Names;
        try
        {
            PurgeNamedRanges(names, oldWorkbookName);
        }
        finally
        {
            ComHelper.ReleaseCom(ref names, "names");
        }
    }

    public static void PurgeNamedRangesByWorksheet(ExcelOld._Worksheet worksheet, string oldWorkbookName)
    {
        var names = worksheet.Names;
        try
        {
            PurgeNamedRanges(names, oldWorkbookName);
        }
        finally
        {
            ComHelper.ReleaseCom(ref names, "names");
        }
    }

    /// <summary>
    /// A blank workbook name throws, because the pattern would otherwise match any bracketed
    /// external reference.
    /// </summary>
    private static void PurgeNamedRanges(ExcelOld.Names names, string oldWorkbookName)
    {
        if (string.IsNullOrWhiteSpace(oldWorkbookName))
        {
            throw new ArgumentException("Must supply a workbook name to clean formulas");
        }

        // Matches a bracketed external reference that contains the old workbook name. With
        // "Source.xlsx", the RefersTo "=[Source.xlsx]Data!$A$1" matches.
        var regex = @"\[.*?" + Regex.Escape(oldWorkbookName) + ".*?\\]";

        // Walks backward because deleting a name shifts the indexes of the names after it.
        for (var i = names.Count; i > 0; i--)
        {
            var name = names.Item(i);
            try
            {
                var nameString = name.Name;
                // Names whose RefersTo is not a string, or is blank, are kept.
                if (name.RefersTo is not string namedRangeValue || string.IsNullOrWhiteSpace(namedRangeValue))
                {
                    continue;
                }

                if (Regex.IsMatch(namedRangeValue, regex))
                {
                    // Delete named ranges by name e.g. File2.xlsx!$A1231:$A1232
                    name.Delete();
                    Log.Debug("Purge Named Ranges: Deleted named range {name} with value of {value}", nameString, namedRangeValue);
                }
            }
            catch (Exception ex)
            {
                // A failure on one name is logged and the loop moves on to the next name.
                Log.Error(ex, "Purge Named Ranges: Error deleting named range {Name} with value of {RefersTo}", name?.Name, name?.RefersTo);
            }
            finally
            {
                ComHelper.ReleaseCom(ref name, "name");
            }
        }
    }

    /// <summary>
    /// We want to recalculate any formulas stored as a value in workbook since this may be out of date e.g. values storing today()
    /// Therefore we recalculate formulas that match the following criteria:
    /// 1) Cell has a formula
    /// 2) Formula is not a link (as defined by Hyperlinks.Count)
    /// 3) Formula contains IFERROR()
    /// 
    /// We recalculate by setting cell.Value = FormulaR1C1.
    /// </summary>
    private static void RecalculateIfErrorFormulas(ExcelOld.Worksheet ws)
    {
        // Protection is lifted so the cells can be written, and it is reapplied in the finally
        // block even when the loop throws.
        bool protectContents = ws.ProtectContents;
        if (protectContents)
        {
            ws.Unprotect(Type.Missing);
        }

        var usedRange = ws.UsedRange;
        var cells = usedRange.Cells;
        // The count is read once. Cells are then read by linear 1-based index across the used
        // range.
        int totalCells = cells.Count;
        try
        {
            for (var cellCounter = 1; cellCounter <= totalCells; cellCounter++)
            {
                var cell = (ExcelOld.Range)cells[cellCounter];
                ExcelOld.Hyperlinks? hyperlinks = null;
                try
                {
                    // HasFormula comes back as an object, so it is parsed through its string form.
                    // A null cell or a null value is treated as not being a formula.
                    if (cell is null || cell.HasFormula is null || !bool.Parse(cell.HasFormula.ToString()))
                    {
                        // not a formula
                        continue;
                    }

                    hyperlinks = cell.Hyperlinks;
                    if (hyperlinks.Count > 0)
                    {
                        // It's a link not a value
                        continue;
                    }
                    
                    // The match is case-insensitive, so "iferror(" qualifies too.
                    if (((string)cell.Formula).Contains("IFERROR(", StringComparison.OrdinalIgnoreCase))
                    {
                        // The R1C1 form keeps references relative to the cell itself, so writing
                        // it back re-enters the same formula.
                        cell.Value = cell.FormulaR1C1;
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref cell, "cell");
                    if (hyperlinks is not null)
                    {
                        ComHelper.ReleaseCom(ref hyperlinks, "hyperlinks");
                    }
                }
            }
        }
        finally
        {
            // Each cell is released per iteration. The used range and its cell collection are
            // released once at the end.
            ComHelper.ReleaseCom(ref usedRange, "usedRange");
            ComHelper.ReleaseCom(ref cells, "cells");

            if (protectContents)
            {
                SheetUtils.ProtectSheet(ws);
            }
        }
    }
}
