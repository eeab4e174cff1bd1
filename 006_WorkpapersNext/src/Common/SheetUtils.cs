/*
 * Helpers that find, identify, create, list and protect worksheets through Excel interop. A
 * sheet's identity is either a GUID stored in a "SheetId" custom property or the sheet name,
 * depending on the starter version: major above 1 or minor 3 or more selects the GUID.
 * CreateSheetId and GetSheetFromId both follow that rule, so IDs written by one can be resolved by
 * the other. COM objects obtained here are released in finally blocks through ComHelper, while
 * worksheets that are returned or passed out are left for the caller to release.
 * FindWithReleaseComForItems does most collection searches and releases every item it skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Next.Common
{
    internal static class SheetUtils
    {
        /// <summary>
        /// Passed for optional COM parameters so that Excel applies its own default for each of
        /// them.
        /// </summary>
        internal static object Missing = Type.Missing;

        /// <summary>
        /// Reads the SheetId custom property when present. Otherwise it falls through to
        /// CreateSheetId, which may write a new GUID property, so reading an ID can change the
        /// workbook.
        /// </summary>
        internal static string GetSheetId(this Excel.Worksheet sheet)
        {
            var sheetIdProperty = FindCustomProperty(sheet.CustomProperties, "SheetId");
            try
            {
                if (sheetIdProperty != null)
                {
                    return sheetIdProperty.Value.ToString();
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheetIdProperty, nameof(sheetIdProperty), false);
            }

            return CreateSheetId(sheet);
        }

        internal static string CreateSheetId(Excel.Worksheet sheet)
        {
            // With a null StarterVersion both lifted comparisons are false and the sheet name is
            // returned. Example: 1.2 gives the name, while 1.3 or 2.0 gives a new GUID.
            if (AppState.StarterVersion?.Major > 1 || AppState.StarterVersion?.Minor >= 3)
            {
                var newId = Guid.NewGuid().ToString();
                var customProperties = sheet.CustomProperties;
                try
                {
                    var sheetIdProperty = FindCustomProperty(sheet.CustomProperties, "SheetId");

                    // An existing SheetId is overwritten, so calling this on a sheet that already
                    // has an ID replaces it with a fresh GUID.
                    if (sheetIdProperty != null)
                    {
                        sheetIdProperty.Value = newId;
                    }
                    else
                    {
                        sheetIdProperty = customProperties.Add("SheetId", newId);
                    }

                    ComHelper.ReleaseCom(ref sheetIdProperty, nameof(sheetIdProperty), false);
                }
                finally
                {
                    ComHelper.ReleaseCom(ref customProperties, "sheetCustomProperties", false);
                }

                return newId;
            }

            return sheet.Name;
        }

        private static Excel.CustomProperty FindCustomProperty(this Excel.CustomProperties customProperties, string propertyName)
        {
            return customProperties.FindWithReleaseComForItems<Excel.CustomProperty>(p => p.Name == propertyName);
        }

        /// <summary>
        /// Walks a COM collection and returns the first item matching the predicate without
        /// releasing it, so the caller owns it. Each rejected item is released before moving on.
        /// Returns null when nothing matches or the collection is empty.
        /// </summary>
        private static TElementType FindWithReleaseComForItems<TElementType>(this System.Collections.IEnumerable source, Func<TElementType, bool> predicate)
            where TElementType : class
        {
            foreach (var item in source)
            {
                var typedItem = (TElementType)item;
                if (predicate(typedItem))
                {
                    return typedItem;
                }

                ComHelper.ReleaseCom(ref typedItem, nameof(typedItem), false);
            }
            return default(TElementType);
        }

        /// <summary>
        /// Removes the SheetId property if there is one. When it is absent, prop is null and the
        /// call does nothing.
        /// </summary>
        internal static void DeleteSheetId(this Excel.Worksheet sheet)
        {
            var customProperties = sheet.CustomProperties;
            var prop = FindCustomProperty(customProperties, "SheetId");
            try
            {
                prop?.Delete();
            }
            finally
            {
                ComHelper.ReleaseCom(ref prop, nameof(prop), false);
                ComHelper.ReleaseCom(ref customProperties, "sheetCustomProperties", false);
            }
        }

        /// <summary>
        /// An explicit version chooses between GUID lookup and name lookup. Without one, the
        /// version is taken from AppState or from the workbook's config. Example: version 1.0
        /// resolves "Summary" as a sheet name, while 1.3 searches SheetId properties for it.
        /// </summary>
        internal static Excel.Worksheet GetSheetFromId(this Excel.Workbook workbook, string sheetId, Version version = null)
        {
            if (string.IsNullOrEmpty(sheetId) || workbook == null)
            {
                return null;
            }

            var worksheets = workbook.Worksheets;
            try
            {
                if (version == null)
                {
                    version = AppState.StarterVersion ?? AppState.GetWorkbookConfig(workbook).StarterVersion;
                    if (version.Major > 1 || version.Minor >= 3)
                    {
                        return GetSheetFromIdViaCustomProperty(sheetId, worksheets);
                    }
                    else
                    {
                        // Older versions store the sheet name as the ID (see CreateSheetId), so
                        // the ID is looked up as a name, with code-name matching allowed.
                        return GetSheetFromName(workbook, sheetId, true);
                    }

                }
                else if (version.Major > 1 || version.Minor >= 3)
                {
                    return GetSheetFromIdViaCustomProperty(sheetId, worksheets);
                }
                else
                {
                    return GetSheetFromName(workbook, sheetId, true);
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref worksheets, nameof(worksheets), true);
            }
        }

        internal static Excel.Worksheet GetSheetFromIdViaCustomProperty(string sheetId, Excel.Sheets worksheets)
        {
            // Nested search: for each worksheet, its custom properties are scanned for a SheetId
            // whose value equals sheetId. Worksheets that do not match are released by the outer
            // helper, and the matching one is returned to the caller.
            return worksheets.FindWithReleaseComForItems<Excel.Worksheet>(workSheet =>
            {
                var property = workSheet.CustomProperties.FindWithReleaseComForItems<Excel.CustomProperty>((customProperty) => customProperty.Name == "SheetId" && customProperty.Value?.ToString() == sheetId);
                var found = property != null;

                if (found)
                {
                    // Only the matched property needs releasing here; the inner helper has already
                    // released every property it skipped.
                    ComHelper.ReleaseCom(ref property, nameof(property), true);
                }

                return found;
            });
        }

        internal static Excel.Worksheet GetSheetFromName(this Excel.Workbook workbook, string name, bool useCodeName = false)
        {
            if (string.IsNullOrEmpty(name) || workbook == null)
            {
                return null;
            }

            var worksheets = workbook.Worksheets;
            try
            {
                // In this mode, names starting with "Sheet" are matched against the sheet's
                // CodeName rather than its tab name.
                if (AppState.IsIxdavels && useCodeName && name.StartsWith("Sheet"))
                {
                    return worksheets.FindWithReleaseComForItems<Excel.Worksheet>(s => s.CodeName == name);
                }

                // The indexer throws for an unknown name. The catch below turns that into a debug
                // log entry and a null result.
                object sheet = worksheets[name];

                if (sheet is Excel.Worksheet worksheet)
                {
                    return worksheet;
                }

                ComHelper.ReleaseCom(ref sheet, nameof(sheet), true);
                return null;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, $"Unable to find worksheet named {{sheetName}}. {Environment.StackTrace}", name);
                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref worksheets, nameof(worksheets), true);
            }
        }

        internal static Excel.Worksheet GetSheetFromIndex(Excel.Workbook workbook, int index)
        {
            if (workbook == null)
            {
                return null;
            }

            var worksheets = workbook.Worksheets;
            try
            {
                // Excel collections are one-based, so index 1 is the first sheet. An out-of-range
                // index throws and ends in the catch, returning null.
                object sheet = worksheets[index];

                if (sheet is Excel.Worksheet worksheet)
                {
                    return worksheet;
                }

                ComHelper.ReleaseCom(ref sheet, nameof(sheet), true);
                return null;
            }
            catch (Exception ex)
            {
                Log.Debug(ex, $"Unable to find worksheet at index {{index}}. {Environment.StackTrace}", index);
                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref worksheets, nameof(worksheets), true);
            }
        }

        /// <summary>
        /// Builds a sorted list of readable field names from sheet-level names of the form
        /// "Sheet!Reconcile_X" or "Sheet!ReconcileStatus_X". The list is capped so that the names
        /// plus one separator each fit in 255 characters.
        /// </summary>
        internal static string[] GetReconcileNamesFromSheet(this Excel.Worksheet sheet)
        {
            const int nameLimit = 255;

            var readableNames = new List<string>();
            var sheetNames = sheet.Names;
            var classificationNames = Enum.GetNames(typeof(Classification));

            try
            {
                var charCount = 0;

                for (var x = 0; x < sheetNames.Count; x++)
                {
                    // Names.Item is one-based, hence x + 1.
                    var name = sheetNames.Item(x + 1);
                    try
                    {
                        var rangeName = name.Name.Split('!');

                        if (rangeName.Count() > 1)
                        {
                            var splitRangeName = rangeName[1].Split('_');

                            if (splitRangeName.Count() > 1)
                            {
                                if (splitRangeName[0] == "Reconcile" || splitRangeName[0] == "ReconcileStatus")
                                {
                                    // When the second segment is a Classification member name and
                                    // a third segment exists, the third segment is used; otherwise
                                    // the second is used. Example: "S!Reconcile_Cash" yields the
                                    // un-camel-cased "Cash".
                                    var readableName = classificationNames.Contains(splitRangeName[1]) && splitRangeName.Length > 2 ? splitRangeName[2].UnCamelCase() : splitRangeName[1].UnCamelCase();
                                    // Each name costs its length plus one separator, so a
                                    // 10-character name adds 11 toward the 255 limit.
                                    charCount += readableName.Length + 1;

                                    if (charCount > nameLimit)
                                    {
                                        Log.Warning(
                                            $@"The list of reconciliation fields exceed the 255 character limit. Excluding reconciliation fields from {{readableName}} onwards from the list.");
                                        // Names already collected are kept. The cut point depends
                                        // on the order of the Names collection, because sorting
                                        // happens afterwards.
                                        break;
                                    }

                                    readableNames.Add(readableName);
                                }
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref name, nameof(name), true);
                    }
                }

                return readableNames.OrderBy(n => n).ToArray();
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheetNames, nameof(sheetNames), true);
            }
        }

        /// <summary>
        /// Clears the used range below the first noOfPreservedRows rows. Any failure is swallowed,
        /// leaving the sheet as it was at that point.
        /// </summary>
        internal static void DeleteWorksheetRows(this Excel.Worksheet worksheet, int noOfPreservedRows = 1)
        {
            Excel.Range usedRange = null;
            Excel.Range rows = null;
            Excel.Range range = null;

            try
            {
                usedRange = worksheet.UsedRange;
                rows = usedRange.Rows;
                if (rows.Count > noOfPreservedRows)
                {
                    // Offset shifts the whole used range down by the preserved count. Example:
                    // used rows 1–10 with 1 preserved gives rows 2–11, so row 1 stays and
                    // everything below it is deleted.
                    range = usedRange.Offset[noOfPreservedRows];
                    range.Delete(); //Excel default behaviour on deletion is to move up rows
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                ComHelper.ReleaseCom(ref rows, nameof(rows), true);
                ComHelper.ReleaseCom(ref usedRange, nameof(usedRange), true);
                ComHelper.ReleaseCom(ref range, nameof(range), true);
            }
        }

        internal static Version GetVersion(Excel.Workbook workbook)
        {
            if (workbook == null)
            {
                return null;
            }

            // The properties-sheet value "BF_StarterVersion" takes precedence over the document
            // property checked below.
            if (Version.TryParse(PropertyUtils.GetValueFromPropertiesSheet<string>(workbook, "BF_StarterVersion", true), out var result))
            {
                return result;
            }

            Microsoft.Office.Core.DocumentProperties docProperties = null;

            try
            {
                // Check for deprecated CustomDocumentProperties as well just to make sure we dont break
                docProperties = (Microsoft.Office.Core.DocumentProperties)workbook.CustomDocumentProperties;
                // DocumentProperties is one-based. Each property is released after it is
                // inspected, including the one that matches.
                for (var i = 1; i <= docProperties.Count; i++)
                {
                    var prop = docProperties[i];
                    try
                    {
                        if (prop.Name == "Starter_Version" && prop.Value != null && Version.TryParse(prop.Value.ToString(), out Version version))
                        {
                            return version;
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref prop, nameof(prop), true);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref docProperties, "workbookCustomDocumentProperties", true);
            }

            return Version.Parse("1.0.0.0");
        }

        /// <summary>
        /// Re-protects the sheet after removing any password-less protection. Errors, such as an
        /// unprotect that needs a password, are ignored and leave the sheet unchanged.
        /// </summary>
        internal static void ProtectSheet(this Excel.Worksheet sheet, bool CanEditUnprotectedCells = true)
        {
            try
            {
                sheet.Unprotect(Missing);

                if (CanEditUnprotectedCells)
                {
                    // EnableSelection only takes effect while the sheet is protected, which the
                    // Protect call below provides.
                    sheet.EnableSelection = Excel.XlEnableSelection.xlNoRestrictions;

                    // The true arguments fill the AllowFormattingCells, AllowFormattingColumns,
                    // AllowFormattingRows, AllowInsertingColumns, AllowInsertingRows and
                    // AllowInsertingHyperlinks positions. Users keep those abilities on the
                    // protected sheet.
                    sheet.Protect(Missing, Missing, Missing, Missing, Missing, true, true, true, true, true, true, Missing, Missing, Missing, Missing, Missing);
                }
                else
                {
                    sheet.EnableSelection = AppState.IsIxdavels ? Excel.XlEnableSelection.xlNoSelection : Excel.XlEnableSelection.xlNoRestrictions;

                    // Protects Contents with UserInterfaceOnly. Users are locked out while code
                    // can still change the sheet.
                    sheet.Protect(Missing, Missing, true, Missing, true, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing);
                }
            }
            catch
            {
                // Ignore.
            }
        }

        /// <summary>
        /// True when the active workbook is locked: its structure is protected.
        /// </summary>
        internal static bool IsWorkbookLocked()
        {
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            try
            {
                return workbook != null && workbook.ProtectStructure;
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbook, nameof(workbook), false);
            }
        }

        internal static string GetWorksheetStatus(this Excel.Worksheet sheet)
        {
            // Returns the value of the range named "Tm_Status" on this sheet, read through
            // RangeUtils.
            return RangeUtils.GetRangeValue(sheet, "Tm_Status");
        }

        /// <summary>
        /// Lists every worksheet with its name and visibility, and with its ID unless getNamesOnly
        /// is set. A sheet that throws is skipped, and an error in the loop returns the entries
        /// gathered so far.
        /// </summary>
        internal static IEnumerable<SheetName> GetSheetNames(Excel.Workbook workbook, bool getNamesOnly = false)
        {
            var worksheets = workbook.Worksheets;
            var count = worksheets.Count;
            var sheetNames = new List<SheetName>();

            try
            {
                for (var i = 1; i <= count; i++)
                {
                    // Only items that are Worksheets are listed; each one is released after its
                    // entry is built.
                    if (worksheets[i] is Excel.Worksheet sheet)
                    {
                        try
                        {
                            sheetNames.Add(new SheetName
                            {
                                Id = getNamesOnly ? null : SheetUtils.GetSheetId(sheet),
                                Name = sheet.Name,
                                Visible = sheet.Visible == Excel.XlSheetVisibility.xlSheetVisible
                            });
                        }
                        catch
                        {
                            // Ignore
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref sheet, nameof(sheet), true);
                            sheet = null;
                        }
                    }
                }
            }
            catch
            {
                // Ignore.
            }
            finally
            {
                ComHelper.ReleaseCom(ref worksheets, "sheets", true);
            }

            return sheetNames;
        }

        /// <summary>
        /// Returns false with the existing sheet in worksheet when the name is already taken.
        /// Otherwise it inserts a new sheet before the first one, names it, sets its visibility and
        /// returns true. In both cases the caller owns the returned worksheet.
        /// </summary>
        internal static bool AddBlankSheet(Excel.Workbook workbook, string name, Excel.XlSheetVisibility visibility, out Excel.Worksheet worksheet)
        {
            worksheet = null;

            var sheets = workbook.Worksheets;
            Excel.Worksheet firstSheet = null;

            try
            {
                worksheet = GetSheetFromName(workbook, name);

                if (worksheet != null)
                {
                    return false;
                }

                firstSheet = sheets[1] as Excel.Worksheet;
                worksheet = sheets.Add(firstSheet) as Excel.Worksheet;

                if (worksheet == null)
                {
                    // Any exception, this one included, still runs the finally block, so
                    // firstSheet and sheets are released.
                    throw new Exception($"Unable to create sheet called {name}.");
                }

                worksheet.Name = name;
                worksheet.Visible = visibility;

                return true;
            }
            finally
            {
                ComHelper.ReleaseCom(ref firstSheet, nameof(firstSheet), true);
                ComHelper.ReleaseCom(ref sheets, nameof(sheets), true);
            }
        }
    }

    public class SheetName
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// Takes the number after the first hyphen in the first space-separated word. Example:
        /// "AB-12 Cash" gives "AB-12", split into "AB" and "12", so the result is 12. A blank name,
        /// no hyphen or a non-numeric part gives 0.
        /// </summary>
        public int GetCodeOrder()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return 0;
            }

            var split = Name.Split(' ')[0].Split('-');
            var result = 0;

            if (split.Length >= 2) int.TryParse(split[1], out result);

            return result;
        }

        /// <summary>
        /// Shows the sheet name wherever the object is turned into text.
        /// </summary>
        public override string ToString() => Name;
    }

    internal class RangeRows
    {
        public string Name;
        public int Row;
        public bool Hidden;
    }

    internal class RowGroup
    {
        public int StartRow;
        public int EndRow;
        public bool Hide;

        public RowGroup(int startRow, int endRow, bool hide)
        {
            StartRow = startRow;
            EndRow = endRow;
            Hide = hide;
        }
    }
}
