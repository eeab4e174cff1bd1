/*
 * Reads, writes and clears named values on a hidden properties worksheet in an Excel workbook, and
 * moves recognised custom document properties onto a newly created copy of that sheet. The get,
 * set and remove methods each find the sheet by name, hand the named-range work to RangeUtils,
 * wrap any failure in a new Exception whose message adds context to the inner one, and release the
 * sheet's COM reference in a finally block. Migration runs in two passes. The first scans the
 * custom properties and fills a fresh five-row PropertyMigration list. The second creates the
 * sheet and writes label and value cells only if at least one value was found.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Common
{
    internal static class PropertyUtils
    {
        /// <summary>
        /// One row of the properties sheet being built during migration: its named range, its
        /// label, its 1-based row, and the value collected for it from the custom properties.
        /// </summary>
        private class PropertyMigration
        {
            public PropertyMigration(string destinationNamedRange, string label, int row)
            {
                DestinationNamedRange = destinationNamedRange;
                Label = label;
                Row = row;

                // Null means no matching custom property has been found yet, and the check before
                // sheet creation relies on this.
                Value = null;
            }

            public string DestinationNamedRange { get; }
            public int Row { get; }
            public string Label { get; }
            public object Value { get; private set; }

            public void SetValueTo(object value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Labels go in column A and values in column B, both 1-based as the Excel cell API
        /// expects.
        /// </summary>
        private const int PropertiesSheetLabelColumn = 1;
        private const int PropertiesSheetValueColumn = 2;

        /// <summary>
        /// Serves both as the thrown message and as a marker in each catch block, so a missing
        /// sheet is rethrown without being logged as an error.
        /// </summary>
        private const string PropertySheetMissingError = "Properties sheet is missing.";

        #region Public Methods
        /// <summary>
        /// Returns an empty collection under the sheet's name when the workbook is null, or when
        /// the sheet is missing and the flag is set. Otherwise it throws on a missing sheet.
        /// </summary>
        internal static RangeValueCollectionCache GetAllValuesFromPropertiesSheet(Workbook workbook, bool returnDefaultWhenPropertiesSheetMissing = false)
        {
            if (workbook == null)
                return RangeValueCollectionCache.CreateSheetRangeValueCollection("DALDENO_Properties", new List<KeyValuePair<string, dynamic>>());

            Worksheet propertiesSheet = null;
            try
            {
                propertiesSheet = SheetUtils.GetSheetFromName(workbook, "DALDENO_Properties");
                if (propertiesSheet == null)
                {
                    if (returnDefaultWhenPropertiesSheetMissing) return RangeValueCollectionCache.CreateSheetRangeValueCollection("DALDENO_Properties", new List<KeyValuePair<string, dynamic>>());

                    throw new Exception(PropertySheetMissingError);
                }

                var values = RangeUtils.GetRangeValueCollectionCache(propertiesSheet);

                return values;
            }
            catch (Exception ex)
            {
                // A missing sheet still reaches the caller, wrapped as "Failed to retrieve
                // properties. Properties sheet is missing.", but it is not logged at error level.
                if (ex.Message != PropertySheetMissingError)
                    Log.Error(ex, "Failed to retrieve properties.");
                throw new Exception("Failed to retrieve properties. " + ex.Message, ex);
            }
            finally
            {
                // Runs on every exit, including the early empty return and the rethrow.
                ComHelper.ReleaseCom(ref propertiesSheet, nameof(propertiesSheet));
            }
        }

        /// <summary>
        /// Returns default(T) for a null workbook, or for a missing sheet when the flag is set. For
        /// example, that is 0 for int and null for string.
        /// </summary>
        public static T GetValueFromPropertiesSheet<T>(Workbook workbook, string name, bool returnDefaultWhenPropertiesSheetMissing = false)
        {
            if (workbook == null)
                return default(T);

            Worksheet propertiesSheet = null;
            try
            {
                propertiesSheet = SheetUtils.GetSheetFromName(workbook, "DALDENO_Properties");
                if (propertiesSheet == null)
                {
                    if (returnDefaultWhenPropertiesSheetMissing)
                        return default(T);

                    throw new Exception(PropertySheetMissingError);
                }

                return RangeUtils.GetRangeValue<T>(propertiesSheet, name);
            }
            catch (Exception ex)
            {
                if (ex.Message != PropertySheetMissingError)
                    Log.Error(ex, "Failed to retrieve value of {Property} property.", name);
                throw new Exception($"Failed to retrieve value of {name} property. {ex.Message}", ex);
            }
            finally
            {
                ComHelper.ReleaseCom(ref propertiesSheet, nameof(propertiesSheet));
            }
        }

        /// <summary>
        /// Unlike the getters, a missing sheet always throws, and a null workbook is silently
        /// ignored.
        /// </summary>
        internal static void SetValueFromPropertiesSheet<T>(T value, Workbook workbook, string name)
        {
            if (workbook == null)
                return;

            Worksheet propertiesSheet = null;
            try
            {
                propertiesSheet = SheetUtils.GetSheetFromName(workbook, "DALDENO_Properties");
                if (propertiesSheet == null)
                {
                    throw new Exception(PropertySheetMissingError);
                }

                Log.Debug("[Status] Unprotect sheet");
                // The protection state is captured before unprotecting so the sheet is
                // re-protected only if it was protected to begin with.
                var isPropertiesSheetProtected = propertiesSheet.ProtectContents;
                // Type.Missing passes no password.
                propertiesSheet.Unprotect(Type.Missing);

                RangeUtils.UpdateRange(propertiesSheet, name, value, UpdateValueType.Value);

                if (isPropertiesSheetProtected)
                {
                    Log.Debug("[Status] Protecting sheet");
                    SheetUtils.ProtectSheet(propertiesSheet, true);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != PropertySheetMissingError)
                    Log.Error(ex, "Failed to retrieve value of {Property} property.", name);
                throw new Exception("Failed to retrieve value of " + name + " property. " + ex.Message, ex);
            }
            finally
            {
                ComHelper.ReleaseCom(ref propertiesSheet, nameof(propertiesSheet));
            }
        }

        /// <summary>
        /// A missing sheet is a silent no-op here, and unlike the other methods every failure is
        /// logged before being wrapped.
        /// </summary>
        internal static void RemoveValueFromPropertiesSheet(Workbook workbook, string name)
        {
            if (workbook == null)
                return;

            Worksheet propertiesSheet = null;
            try
            {
                propertiesSheet = SheetUtils.GetSheetFromName(workbook, "DALDENO_Properties");
                if (propertiesSheet == null)
                {
                    return;
                }

                RangeUtils.ClearRange(propertiesSheet, name);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to retrieve value of {Property} property.", name);
                throw new Exception("Failed to retrieve value of " + name + " property. " + ex.Message, ex);
            }
            finally
            {
                ComHelper.ReleaseCom(ref propertiesSheet, nameof(propertiesSheet));
            }
        }

        /// <summary>
        /// Returns true only after the sheet has been created and filled. It returns false for a
        /// null workbook, when no recognised property has a non-null value, or when the sheet
        /// cannot be added.
        /// </summary>
        internal static bool MigrateCustomPropertiesToPropertiesSheet(Workbook workbook)
        {
            if (workbook == null)
                return false;

            Worksheet propertiesSheet = null;
            Microsoft.Office.Core.DocumentProperties properties = null;

            // The pause scope covers the whole migration and is disposed on every return and
            // throw.
            using (new ExcelUiPauser().Pause())
            {
                try
                {
                    properties = (Microsoft.Office.Core.DocumentProperties)workbook.CustomDocumentProperties;
                    var propertiesList = GetPropertiesList();
                    // Office document property collections are 1-based, so the index runs from 1
                    // to Count inclusive.
                    for (var i = 1; i <= properties.Count; i++)
                    {
                        var documentProperty = properties[i];
                        // Each property has its own try, so one unreadable property is logged and
                        // skipped instead of aborting the migration.
                        try
                        {
                            // Unrecognised names and properties with a null value are skipped,
                            // leaving that row's Value null.
                            if (IsCustomPropertyToBeMigrated(documentProperty.Name, out string destinationNamedRange, out bool useNameAsValue) && documentProperty.Value != null)
                            {
                                // Several legacy names share BF_DocumentType. If more than one is
                                // present, SetValueTo overwrites, so the last one in collection
                                // order wins.
                                var propertyMigration = propertiesList.FirstOrDefault(p => p.DestinationNamedRange == destinationNamedRange);

                                // With the current mapping every destination has a row, so this
                                // only skips if the two tables fall out of step.
                                if (propertyMigration == null)
                                    continue;

                                // For document-type flags the property's own name becomes the
                                // value. For example, a property named Class_Workpaper stores
                                // "Class_Workpaper", which WorkbookConfig.GetApplicationType later
                                // maps to a product type.
                                propertyMigration.SetValueTo(useNameAsValue ? documentProperty.Name : documentProperty.Value);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Error migrating document property to properties sheet.");
                        }
                        finally
                        {
                            ComHelper.ReleaseCom(ref documentProperty, nameof(documentProperty), true);
                        }
                    }

                    // Nothing was collected, so no sheet is created and the workbook is left
                    // unchanged.
                    if (propertiesList.All(p => p.Value == null))
                        return false;

                    if (!SheetUtils.AddBlankSheet(workbook, "DALDENO_Properties", XlSheetVisibility.xlSheetHidden, out propertiesSheet))
                        return false;

                    Log.Information("Migrating properties for {workbookName}", workbook.Name);
                    propertiesSheet.Name = "DALDENO_Properties";
                    propertiesSheet.Visible = XlSheetVisibility.xlSheetHidden;

                    // All five rows are written, including those with a null value, so every
                    // destination named range exists on the new sheet in rows 1 to 5.
                    foreach (var property in propertiesList)
                    {
                        RangeUtils.UpdateRange(propertiesSheet, property.Row, PropertiesSheetLabelColumn, property.Label, UpdateValueType.Value);
                        RangeUtils.CreateOrUpdateRange(propertiesSheet, property.DestinationNamedRange, property.Row, PropertiesSheetValueColumn, property.Value, UpdateValueType.Value);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to migrate properties");
                    // The finally block below still releases both the sheet and the properties
                    // collection after this rethrow.
                    throw new Exception($"Failed to migrate properties. {ex.Message}", ex);
                }
                finally
                {
                    ComHelper.ReleaseCom(ref propertiesSheet, nameof(propertiesSheet));
                    ComHelper.ReleaseCom(ref properties, nameof(properties));
                }
            }
        }

        /// <summary>
        /// The match is case-sensitive. For unknown names it returns false, with a null destination
        /// and useNameAsValue false.
        /// </summary>
        private static bool IsCustomPropertyToBeMigrated(string name, out string destinationNamedRange, out bool useNameAsValue)
        {
            switch (name)
            {
                case "BF_WorkpaperId":
                    destinationNamedRange = "BF_WorkpaperId";
                    useNameAsValue = false;
                    break;
                case "BF_Document_ID":
                    destinationNamedRange = "BF_ProductNumber";
                    useNameAsValue = false;
                    break;
                case "BF_Document_Location":
                    destinationNamedRange = "BF_LocalTemplateLocation";
                    useNameAsValue = false;
                    break;
                case "Starter_Version":
                    destinationNamedRange = "BF_StarterVersion";
                    useNameAsValue = false;
                    break;
                // These six names act as flags: their presence, not their value, selects the
                // document type.
                case "BF_Document":
                case "Rep_Workpaper":
                case "Class_Workpaper":
                case "Connected_SMSF_Workpaper":
                case "Connected_Workpaper":
                case "Pelvetro_Workpaper":
                    destinationNamedRange = "BF_DocumentType";
                    useNameAsValue = true;
                    break;
                default:
                    destinationNamedRange = null;
                    useNameAsValue = false;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A new list is built on each call so that values collected in one migration never carry
        /// into the next.
        /// </summary>
        private static List<PropertyMigration> GetPropertiesList()
        {
            return new List<PropertyMigration>
            {
                new PropertyMigration("BF_WorkpaperId", "Workpaper Id", 1),
                new PropertyMigration("BF_ProductNumber", "Product Number", 2),
                new PropertyMigration("BF_LocalTemplateLocation", "Local Template Location", 3),
                new PropertyMigration("BF_StarterVersion", "Starter Version", 4),
                new PropertyMigration("BF_DocumentType", "Document Type", 5),
            };
        }
        #endregion
    }
}
