/*
 * Tracks the workpaper templates for one source: either a cloud product number and period, or a
 * local subfolder. Instances are built only through the two Create factories, which validate
 * input, set Location and start Initialise. Initialise and RefreshWorksheets pass the house to
 * AppState.WorksheetRepository to fill Worksheets. The flags WorksheetsInitialised and
 * WorksheetsHaveLoaded, along with ErrorLoadingWorksheets and the WorksheetsLoaded event, tell
 * callers how far loading has got.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.Model
{
    // Holds the workpaper templates available for a product and period, or for a local folder,
    // and loads them through the worksheet repository.
    public class TemplatesHouse
    {
        private List<WorkpaperTemplateDetailed>? _Worksheets;
        private List<ArchivedWorkpaperRecordTemplateMappingLightDto>? _mappings;

        /// <summary>
        /// Builds the key from the current Location, so a cloud house gives
        /// "Cloud:&lt;product&gt;:&lt;yyyy-MM-dd&gt;" and a local one gives
        /// "Local:&lt;subfolder&gt;".
        /// </summary>
        public string Id => Location == TemplateLocation.Local ? LocalId(SubFolder) : CloudId(ProductNumber, Period);
        private TemplateLocation Location { get; set; }
        public int ProductNumber { get; private set; }
        public string SubFolder { get; private set; }
        public DateTime Period { get; private set; }

        /// <summary>
        /// Date-only text of Period, with no time part.
        /// </summary>
        public string PeriodSQL => Period.ToString("yyyy-MM-dd");

        public List<WorkpaperTemplateDetailed> Worksheets
        {
            get
            {
                // Created lazily, so callers never get null even before any load or after the
                // setter is given null.
                _Worksheets ??= new List<WorkpaperTemplateDetailed>();
                return _Worksheets;
            }
            set => _Worksheets = value;
        }

        public List<ArchivedWorkpaperRecordTemplateMappingLightDto> Mappings
        {
            get => _mappings ??= new List<ArchivedWorkpaperRecordTemplateMappingLightDto>();
            set => _mappings = value;
        }

        public event WorksheetsLoadedEvent? WorksheetsLoaded;
        public bool WorksheetsInitialised { get; private set; }
        public bool WorksheetsHaveLoaded { get; private set; }

        public string? ErrorLoadingWorksheets { get; set; }

        /// <summary>
        /// Sets WorksheetsHaveLoaded before raising the event, so handlers already see the loaded
        /// state.
        /// </summary>
        public virtual void OnWorksheetsLoaded(EventArgs e)
        {
            Serilog.Log.Debug("Worksheets Loaded Event");
            WorksheetsHaveLoaded = true;
            WorksheetsLoaded?.Invoke(this, e);
        }

        /// <summary>
        /// Protected so that outside code must go through Create, which validates input and starts
        /// loading.
        /// </summary>
        protected TemplatesHouse() { }

        public static TemplatesHouse Create(int productNumber, DateTime period)
        {
            // Protect operation
            if (productNumber == 0) throw new ArgumentException("Must provide a product number to get a collection of workpapers");
            // DateTime.MinValue counts as "no date given", since it is the default for an unset
            // DateTime.
            if (period == DateTime.MinValue) throw new ArgumentException("Must provide a date to get a collection of workpapers");

            var house = new TemplatesHouse { ProductNumber = productNumber, Period = period, SubFolder = null, Location = TemplateLocation.Cloud };

            // The Task from Initialise is not awaited, so the house is returned while loading may
            // still be running; callers should watch WorksheetsHaveLoaded or WorksheetsLoaded.
            house.Initialise();
            return house;
        }
        /// <summary>
        /// An empty or null folder is rejected unless AppState.IsIxdavels is true.
        /// </summary>
        public static TemplatesHouse Create(string subFolder)
        {
            // Protect operation
            if (!AppState.IsIxdavels && string.IsNullOrEmpty(subFolder))
                throw new ArgumentException("Must provide a folder to get a collection of workpapers from your local drive");

            var houseI = new TemplatesHouse { SubFolder = subFolder, Location = TemplateLocation.Local };

            houseI.Initialise();
            return houseI;
        }


        public static string CloudId(int productNumber, DateTime period) => $"Cloud:{productNumber}:{period:yyyy-MM-dd}";
        public static string LocalId(string subFolder) => "Local:" + subFolder;
        /// <summary>
        /// When unlicensed, marks loading finished with an error message and loads nothing. It also
        /// leaves WorksheetsInitialised false, so every later call checks the licence again.
        /// Otherwise it loads only once, because the flag is set before the await, and a second
        /// call during or after the load does nothing.
        /// </summary>
        public async Task Initialise()
        {
            if (!AppState.LicensingService.IsLicensed)
            {
                WorksheetsHaveLoaded = true;
                ErrorLoadingWorksheets = "You do not have an appropriate license for this product.";
            }
            else if (!WorksheetsInitialised)
            {
                Serilog.Log.Debug("Initialise house {HouseId}", Id);
                WorksheetsInitialised = true;
                WorksheetsHaveLoaded = false;
                ErrorLoadingWorksheets = string.Empty;
                await AppState.WorksheetRepository.LoadAvailableWorksheetsAsync(this);
            }
        }
        /// <summary>
        /// Before the first successful initialisation this simply runs Initialise. After that it
        /// clears the loaded flag and the error, then loads again.
        /// </summary>
        public async Task RefreshWorksheets()
        {
            if (!WorksheetsInitialised)
            {
                await Initialise();
                return;
            }
            WorksheetsHaveLoaded = false;
            ErrorLoadingWorksheets = string.Empty;
            await AppState.WorksheetRepository.LoadAvailableWorksheetsAsync(this);
        }
    }
}
