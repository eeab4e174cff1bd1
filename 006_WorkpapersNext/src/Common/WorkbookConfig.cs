using Microsoft.Office.Interop.Excel;
using System;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Serilog;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Configuration object for an Excel workbook.
    /// </summary>
    public class WorkbookConfig
    {
        #region Protected Constructors
        protected WorkbookConfig() { }
        #endregion

        #region Public Properties
        /// <summary>
        /// Observed Id of the workpaper.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the observed workbook.
        /// </summary>
        public string WorkbookName { get; set; }

        /// <summary>
        /// The observed <see cref="Next.Model.ApplicationType"/> of the workpaper. May also denote software type.
        /// </summary>
        public ApplicationType ApplicationType { get; private set; }

        /// <summary>
        /// Observed product number of the workpaper.
        /// </summary>
        public int ProductNumber { get; private set; }

        /// <summary>
        /// Observed local template subfolders of the workpaper.
        /// </summary>
        public string LocalTemplateSubFolder { get; private set; }

        /// <summary>
        /// Observed starter version of the workpaper.
        /// </summary>
        public Version StarterVersion { get; private set; }

        /// <summary>
        /// Observed period of the workpaper.
        /// </summary>
        public DateTime Period { get; private set; }

        /// <summary>
        /// Observed start date of the workpaper period.
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// The current workpaper status of the document. Can be saved to the Workpaper API.
        /// </summary>
        public WorkpaperStatus? Status { get; private set; }

        public bool LoadingActionsPerformed { get; private set; }

        /// <summary>
        /// The firm's archived job the workpaper belongs to (BF_ArchiveId on the properties sheet);
        /// null when it has none.
        /// </summary>
        public string ArchiveId { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Create a <see cref="WorkbookConfig"/> based on the passed <see cref="Workbook"/> properties.
        /// </summary>
        /// <param name="workbook"><see cref="Workbook"/> from which to retrieve properties.</param>
        /// <returns><see cref="WorkbookConfig"/> as observed from the workbook.</returns>
        public static WorkbookConfig CreateWorkbookConfig(Workbook workbook)
        {
            // A null workbook gives a blank config with Mode.None.
            Log.Information("Created WorkbookConfig for {workbookName}", workbook?.Name);

            var config = CreateBlankWorkbookConfig();

            if (workbook != null)
                config.LoadProperties(workbook);

            return config;
        }

        public static WorkbookConfig CreateBlankWorkbookConfig()
        {
            var config = new WorkbookConfig
            {
                StartTime = DateTime.Now,
                ApplicationType = new ApplicationType(Mode.None, ProductType.None)
            };

            return config;
        }

        /// <summary>
        /// Properties are reloaded only when migration created the sheet, so the config picks up
        /// the new values.
        /// </summary>
        public void ExecutePropertyMigration(Workbook workbook)
        {
            if (PropertyUtils.MigrateCustomPropertiesToPropertiesSheet(workbook))
            {
                Log.Information("Refreshing WorkbookConfig properties for {workbookName}. {StackTrace}", workbook.Name, Environment.StackTrace);
                LoadProperties(workbook);
            }
        }

        public void SetLoadingActionsPerformed()
        {
            LoadingActionsPerformed = true;
        }

        public void SetWorkpaperStatus(WorkpaperStatus? status)
        {
            Status = status;
            // This needs AddinModule.CurrentInstance to be set.
            AddinModule.CurrentInstance.RefreshDisplayedStatus();
        }
        #endregion

        #region Private Methods

        #region Values Setting
        private void LoadProperties(Workbook workbook)
        {
            try
            {
                if (workbook != null)
                {
                    // The config is bound to one workbook name. Loading from a different name
                    // throws, and the catch below logs it.
                    if (WorkbookName != null && workbook.Name != WorkbookName)
                        throw new Exception("This workbook " + workbook.Name + " is not associated with this workbook config which is for " + WorkbookName);

                    WorkbookName = workbook.Name;

                    // A missing sheet is allowed here and gives empty values, which resolve to the
                    // default ApplicationType.
                    var properties = PropertyUtils.GetAllValuesFromPropertiesSheet(workbook, true);

                    ApplicationType = GetApplicationType(properties);

                    // For a workbook that is not a workpaper, the loading stops here. Id,
                    // ProductNumber and the other values keep their previous or default values.
                    if (ApplicationType.Mode == Mode.None) return;

                    this.Id = WorkpaperService.GetWorkpaperId(properties) ?? Guid.Empty;
                    ProductNumber = Convert.ToInt32(properties.GetValue<int>("BF_ProductNumber"));
                    LocalTemplateSubFolder = properties.GetValue<string>("BF_LocalTemplateLocation");
                    ArchiveId = properties.GetValue<string>("BF_ArchiveId");
                    StarterVersion = GetStarterVersion(properties);
                    Period = DateUtils.GetWorkbookEndDate(workbook);
                }
                else
                {
                    ApplicationType = default(ApplicationType);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the config can be left partly loaded.
                Log.Error(ex, "Failure setting up WorkbookConfig for {WorkbookName}, {ApplicationType}.", workbook?.Name, ApplicationType);
            }
        }

        /// <summary>
        /// Gets the type of entity claimed to be the source of this workbook, e.g. a company.
        /// </summary>
        /// <param name="workbook">Workbook from which to get the entity type</param>
        public static WorkpaperEntityType GetEntityType(Workbook workbook)
        {
            var cellValue = RangeUtils.GetRangeValue(workbook, "Cl_EntityType");
            if (string.IsNullOrEmpty(cellValue)) return WorkpaperEntityType.Unspecified;

            // If parsing fails, the result is the enum's default value. Spaces are removed first,
            // so "Trust Company" can match TrustCompany.
            Enum.TryParse(cellValue.Replace(" ", string.Empty), out WorkpaperEntityType type);

            return type;
        }

        public void UpdatePeriod(DateTime period, DateTime startDate)
        {
            Period = period;
            StartTime = startDate;
        }

        /// <summary>
        /// Get the software Type of this workbook.
        /// </summary>
        /// <param name="workbook">active workbook from which to extract type</param>
        /// <returns>Software type as stored in Cl_Software or Cl_SoftwareType.</returns>
        public string GetSoftwareType(Workbook workbook)
        {
            // ActiveLedger and IxsaLia workbooks keep the software name under a different
            // range name.
            var name = ApplicationType.ProductType == ProductType.ActiveLedger || ApplicationType.ProductType == ProductType.IxsaLia
                ? "Cl_SoftwareType"
                : "Cl_Software";

            return RangeUtils.GetRangeValue(workbook, name);
        }
        #endregion

        private static Version GetStarterVersion(RangeValueCollectionCache properties)
        {
            try
            {
                if (Version.TryParse(properties.GetValue<string>("BF_StarterVersion"), out var versionNumber))
                    return versionNumber;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to retrieve starter version. " + ex.Message, ex);
            }
            // A missing or unparsable version falls back to 1.0.0.0.
            return Version.Parse("1.0.0.0");
        }

        private static ApplicationType GetApplicationType(RangeValueCollectionCache properties)
        {
            try
            {
                var documentType = properties.GetValue<string>("BF_DocumentType");

                // Null, empty or unknown document types give default(ApplicationType), which
                // callers treat as not a workpaper.
                if (string.IsNullOrEmpty(documentType)) return default(ApplicationType);

                switch (documentType)
                {
                    case "BF_Document":
                        return new ApplicationType(Mode.Index, ProductType.IxsaLia);
                    case "Rep_Workpaper":
                        return new ApplicationType(Mode.TrialBalance, ProductType.ActiveLedger);
                    case "Class_Workpaper":
                    // Class_Workpaper is a legacy alias for ConnectedSmsf.
                    case "Connected_SMSF_Workpaper":
                        return new ApplicationType(Mode.TrialBalance, ProductType.ConnectedSmsf);
                    case "Connected_Workpaper":
                        return new ApplicationType(Mode.TrialBalance, ProductType.Connected);
                    case "Pelvetro_Workpaper":
                        return new ApplicationType(Mode.TrialBalance, ProductType.XPA);
                    default:
                        return default(ApplicationType);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting application type.");
            }

            return default(ApplicationType);
        }
        #endregion
    }

    /// <summary>
    /// Extension methods for WorkpaperType.
    /// </summary>
    public static class WorkpaperTypeExtensions
    {
        /// <summary>
        /// Tests whether the workbook <see cref="WorkpaperType"/> matches the passed <see cref="ReferenceType"/>.
        /// </summary>
        /// <param name="type"><see cref="WorkpaperType"/> to be tested.</param>
        /// <param name="referenceType"><see cref="ReferenceType"/> to test against.</param>
        /// <returns><see cref="bool"/> indicating whether the <see cref="WorkpaperType"/> is of the passed <see cref="ReferenceType"/>.</returns>
        public static bool IsOfType(this WorkpaperType type, ReferenceType referenceType)
        {
            return type.GetRefFromType() == referenceType;
        }
    }

}
