/*
 * Holds the add-in's process-wide state in static fields: lazily built services and settings, a
 * list of per-workbook configs, a snapshot of each workbook's named ranges, and a cache of
 * reconcile-to values read from the Index sheet. When a workbook becomes active,
 * AssignActiveWorkbookConfig finds or creates its config, makes it the current WorkbookConfig and
 * runs OnWorkbookLoad. OnWorkbookLoad runs first-load steps once per config: property migration,
 * silent login, named-range cleanup and caching, firm name, optional navigation, the rec-field
 * cache, a one-time update check and a recalculation. Most derived properties read either the
 * current WorkbookConfig or the add-in's config file, so they follow whichever config was assigned
 * last. COM objects obtained along the way are released in finally blocks through ComHelper.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MessageBox = System.Windows.Forms.MessageBox;
using Microsoft.Office.Interop.Excel;
using IxsaLia.AutoUpdate;
using Serilog;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Repositories;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities.Reporting;

namespace Workpapers.Next.Common
{
  internal static class AppState
  {
    /// <summary>
    /// Built on first read of WorksheetRepository and replaced by ResetWorksheetRepository; the
    /// local or cloud implementation is chosen from the useCloud setting at that moment.
    /// </summary>
    private static WorksheetRepository _worksheetRepository;
    private static SynchronizationContext _synchronisationContext;
    private static UpdaterClient _updaterClient;
    private static UpdaterResult _updaterResult;
    private static List<WorkbookConfig> _WorkbookConfigs;
    private static WorkbookConfig _WorkbookConfig;
    /// <summary>
    /// Set to true in CheckForUpdate's finally block, so the update check runs at most once per
    /// process, even when it failed.
    /// </summary>
    internal static bool HasRunAutoUpdate = false;
    private static Configuration _settings;
    /// <summary>
    /// Outer key is the workbook name; inner key is a range name with any sheet prefix removed,
    /// mapped to every full name sharing it, e.g. "Total" → ["Sheet1!Total", "Total"].
    /// </summary>
    private static Dictionary<string, Dictionary<string, List<string>>> _namedRanges;
    private static Mindscape.Raygun4Net.RaygunClient _raygunClient;

    /// <summary>
    /// Key is SortId + "|" + Ref and value is ReconcileTo; SetRecFieldCache fills it, and
    /// UpdateRecFieldCache and RemoveFromRecFieldCache edit single entries.
    /// </summary>
    static readonly Dictionary<string, string> _recFieldCache = new Dictionary<string, string>();

    /// <summary>
    /// Holds at most one service per product type, created on demand by the LicensingService
    /// getter.
    /// </summary>
    static readonly List<LicensingService> LicensingServices = new List<LicensingService>();

    internal static WorksheetRepository WorksheetRepository
    {
      get
      {
        // The implementation is fixed on first access; a later change to useCloud is only picked
        // up through ResetWorksheetRepository.
        if (_worksheetRepository == null)
        {
          if (!UseCloud) _worksheetRepository = new LocalWorksheetRepository();
          else _worksheetRepository = new CloudWorksheetRepository(new ApiService());
        }

        return _worksheetRepository;
      }
    }

    /// <summary>
    /// Created on first read; EnsureSynchronisationContextExists installs it on threads that have
    /// no context.
    /// </summary>
    internal static SynchronizationContext SynchronisationContext => _synchronisationContext ?? (_synchronisationContext = new System.Windows.Forms.WindowsFormsSynchronizationContext());

    /// <summary>
    /// Always builds a new repository and drops the previous instance, so the current useCloud
    /// value takes effect even when a repository already exists.
    /// </summary>
    public static void ResetWorksheetRepository()
    {
      if (!UseCloud) _worksheetRepository = new LocalWorksheetRepository();
      else _worksheetRepository = new CloudWorksheetRepository(new ApiService());
    }

    internal static Workpapers.Next.Model.TemplatesHouse TemplatesHouse => WorksheetRepository.TemplateHouse();

    private static List<WorkbookConfig> WorkbookConfigs
    {
      get
      {
        if (_WorkbookConfigs == null)
        {
          _WorkbookConfigs = new List<WorkbookConfig>();
        }

        return _WorkbookConfigs;
      }
    }

    /// <summary>
    /// The getter never returns null: when nothing is set it creates a blank config and stores it.
    /// Setting null makes the next read create a new blank one.
    /// </summary>
    public static WorkbookConfig WorkbookConfig { get => _WorkbookConfig ?? (_WorkbookConfig = WorkbookConfig.CreateBlankWorkbookConfig()); set => _WorkbookConfig = value; }

    public static IReadOnlyDictionary<string, string> RecFieldCache => _recFieldCache;

    /// <summary>
    /// These pass-throughs read the current config on each access, so their values change when
    /// AssignActiveWorkbookConfig assigns another workbook's config.
    /// </summary>
    public static WorkpaperStatus? WorkbookStatus => WorkbookConfig.Status;

    internal static ApplicationType ApplicationType => WorkbookConfig.ApplicationType;

    internal static int ProductNumber => WorkbookConfig.ProductNumber;

    internal static string LocalTemplateSubFolder => WorkbookConfig.LocalTemplateSubFolder;

    internal static Version StarterVersion => WorkbookConfig.StarterVersion;

    internal static DateTime Period => WorkbookConfig.Period;

    internal static WorkpaperEntityType EntityType(Workbook workbook)
    {
      // Converts the text of the Cl_EntityType named range to the enum, passing Company as the
      // default value.
      return ReflectionUtils.ToEnum(RangeUtils.GetRangeValue(workbook, "Cl_EntityType"), WorkpaperEntityType.Company);
    }

    /// <summary>
    /// These settings index appSettings directly, so each key must exist; a missing key gives a
    /// null element and reading Value throws. EnableKeen is the exception, handling a missing key
    /// explicitly.
    /// </summary>
    internal static string BuildType => Settings.AppSettings.Settings["buildTypeDescription"].Value;

    /// <summary>
    /// Lowercasing first means "True" or "TRUE" also count; UseCloud, by contrast, compares against
    /// "true" exactly.
    /// </summary>
    internal static bool RunAutoUpdate => Settings.AppSettings.Settings["autoUpdate"].Value.ToLower() == "true";

    internal static bool CanEditSettings => Settings.AppSettings.Settings["canEditSettings"].Value.ToLower() == "true";

    internal static bool BglEnabled => Settings.AppSettings.Settings["bglEnabled"].Value.ToLower() == "true";

    #region Branding

    internal static string EnvironmentName => Settings.AppSettings.Settings["EnvironmentName"].Value;

    internal static string EnvironmentType => Settings.AppSettings.Settings["EnvironmentType"].Value;

    internal static bool DisableXpaDll => Settings.AppSettings.Settings["DisableXpaDll"].Value.ToLower() == "true";
    public static bool IsIxdavels
    {
      get
      {
        return false;
      }
    }
    #endregion Branding

    public static LicensingService LicensingService
    {
      get
      {
        // Services are cached by the current config's product type, and LoggedInEvent is
        // subscribed only when a service is created, so OnLoggedIn is attached once per service.
        var productType = WorkbookConfig.ApplicationType.ProductType;

        var licensingService = LicensingServices.FirstOrDefault(s => s.ProductType == productType);

        if (licensingService == null)
        {
          licensingService = new LicensingService(productType);
          licensingService.LoggedInEvent += OnLoggedIn;
          LicensingServices.Add(licensingService);
        }

        return licensingService;
      }
    }

    /// <summary>
    /// Runs for every service created by the getter above: it reports a successful login and,
    /// except for Starter products, initialises the repository's template house.
    /// </summary>
    private static void OnLoggedIn(object sender, EventArgs e)
    {
      Log.Information("Executing actions after successful login...");
      UsageReporting.ReportAsync(new LoginEvent(true));

      if (ApplicationType.ProductType != ProductType.Starter) // GalsaLia Lite
      {
        WorksheetRepository.TemplateHouse().Initialise();
      }
    }

    /// <summary>
    /// Crash reports go to Raygun under the key in the raygunApiKey setting.
    /// </summary>
    internal static Mindscape.Raygun4Net.RaygunClient RaygunClient => _raygunClient ?? (_raygunClient = new Mindscape.Raygun4Net.RaygunClient(Settings.AppSettings.Settings["raygunApiKey"]?.Value));

    /// <summary>
    /// Case-sensitive: only the exact text "true" turns cloud mode on.
    /// </summary>
    internal static bool UseCloud => Settings.AppSettings.Settings["useCloud"].Value == "true";

    /// <summary>
    /// A missing enableReporting key counts as enabled; when the key is present, only the exact
    /// text "true" enables it.
    /// </summary>
    internal static bool EnableKeen => Settings.AppSettings.Settings["enableReporting"] == null || Settings.AppSettings.Settings["enableReporting"].Value == "true";

    public static bool TemplateEditMode { get; set; }

    public static bool OpenToHomeOrIndex { get; set; }

    /// <summary>
    /// Opens the configuration file belonging to the executing assembly's location rather than the
    /// host process, and keeps it for the process lifetime, so edits made on disk later are not
    /// re-read.
    /// </summary>
    internal static Configuration Settings => _settings ?? (_settings = System.Configuration.ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location));

    internal static Dictionary<string, Dictionary<string, List<string>>> NamedRanges { get => _namedRanges ?? (_namedRanges = new Dictionary<string, Dictionary<string, List<string>>>()); set => _namedRanges = value; }

    internal static Task<bool> Login(bool showStatus = false) => LicensingService.Login(showStatus);

    internal static void AssignFirmName(Workbook workbook)
    {
      if (workbook == null)
      {
        return;
      }

      // Writes the logged-in firm from the current product's licensing service into the Firm_Name
      // range as a plain value.
      RangeUtils.UpdateRange(workbook, "Firm_Name", LicensingService.Firm, UpdateValueType.Value);
    }

    /// <summary>
    /// Deletes every workbook-level Name whose value contains #REF!; names that fail to read or
    /// delete are logged and skipped, so one bad name does not stop the rest.
    /// </summary>
    internal static void CleanNamedRangesWithReferenceErrorsFromWorkbook(_Workbook workbook)
    {
      if (workbook == null)
      {
        return;
      }

      Names names = null;
      try
      {
        names = workbook.Names;

        var rangesLookup = new Dictionary<string, List<string>>();

        // clean up named ranges with reference errors
        for (var i = names.Count; i > 0; i--)
        {
          // The loop counts down from Names.Count to 1, so deleting item i does not shift the
          // 1-based indexes of the items still to visit.
          var name = names.Item(i);
          // Captured before any Delete so the release label in the finally block can still use the
          // name after the object is gone.
          var nameString = name.Name;
          try
          {
            // we just want to clean up #REF! named ranges in each workbook, the state is managed 
            // throughout the life of the workbook. Other Named Ranges are recorded from event handlers
            // from book and sheet handling code.
            if (name.Value.Contains("#REF!"))
            {
              try
              {
                Log.Information("Deleting named range, {rangeName}", name.Name);

                name.Delete();
              }
              catch (Exception ex)
              {
                Log.Error(ex, "Error deleting named range, {rangeName}", name.Name);
              }
            }
            else
            {
              // we need to remove the sheet name from the individual named range hence the split
              var nameSplit = name.Name.Split('!');
              // Splitting on '!' strips a sheet prefix: "Sheet1!Total" gives "Total", while a
              // workbook-level "Total" stays as it is.
              var nameWrangled = nameSplit.Length > 1
                ? nameSplit[1]
                : nameSplit[0];

              if (rangesLookup.ContainsKey(nameWrangled))
              {
                rangesLookup[nameWrangled].Add(name.Name);
              }
              else
              {
                rangesLookup.Add(nameWrangled, new List<string> { name.Name });
              }
            }
          }
          catch (Exception e)
          {
            Log.Error(e, "Error whilst loading named ranges from active workbook.");
          }
          finally
          {
            // Each Name is released here whether it was kept, deleted or failed to read.
            ComHelper.ReleaseCom(ref name, "name " + nameString);
          }
        }
      }
      catch (Exception e) when (e.HResult == Constants.ExcelHResultErrors.ExcelClosing)
      {
        // This filter matches the HResult Excel raises while a workbook is closing, which is
        // logged as a warning rather than an error.
        Log.Warning(e, "User tried to close workbook during named range cleanup.");
      }
      catch (Exception e)
      {
        Log.Error(e, "Error while logging named ranges from active workbook.");
      }
      finally { ComHelper.ReleaseCom(ref names, "names"); }
    }

    /// <summary>
    /// Rebuilds the reconcile-to cache from every record on the Index sheet; any failure is logged
    /// and leaves the cache as far as it got.
    /// </summary>
    internal static void SetRecFieldCache(Workbook workbook)
    {
      Worksheet indexSheet = null;
      try
      {
        indexSheet = SheetUtils.GetSheetFromName(workbook, "Index", false);
        var repository = new WorkpaperRecordRepository(indexSheet);
        var records = repository.ReadAll(true);
        // Clearing happens only after ReadAll succeeds, so a failed read leaves the previous cache
        // in place.
        _recFieldCache.Clear();
        foreach (var workpaperRecord in records)
        {
          var key = workpaperRecord.SortId + "|" + workpaperRecord.Ref;
          // When two records share a key, the later one wins, e.g. two records with SortId 3 and
          // Ref "A1" keep the second record's ReconcileTo.
          if (!_recFieldCache.ContainsKey(key))
            _recFieldCache.Add(key, workpaperRecord.ReconcileTo);
          else
            _recFieldCache[key] = workpaperRecord.ReconcileTo;
        }
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to initialise rec field cache");
      }
      finally { ComHelper.ReleaseCom(ref indexSheet, "index"); }
    }

    internal static void UpdateRecFieldCache(WorkpaperRecord record)
    {
      // The indexer adds the key when it is absent and overwrites it when present.
      _recFieldCache[record.SortId + "|" + record.Ref] = record.ReconcileTo;
    }

    internal static void RemoveFromRecFieldCache(WorkpaperRecord record)
    {
      // Removing a key that is absent does nothing.
      _recFieldCache.Remove(record.SortId + "|" + record.Ref);
    }

    internal static string GetCachedRecField(WorkpaperRecord record)
    {
      var key = record.SortId + "|" + record.Ref;
      // Null is returned for a missing key, but a stored ReconcileTo can itself be null, so a null
      // result does not tell the two cases apart.
      if (!_recFieldCache.ContainsKey(key))
      {
        return null;
      }
      return _recFieldCache[key];
    }

    /// <summary>
    /// Takes a fresh snapshot of the workbook's names, leaving out #REF! ones, and stores it under
    /// the workbook's name in NamedRanges.
    /// </summary>
    internal static void LoadNamedRangesForWorkbook(_Workbook workbook)
    {
      if (workbook == null)
      {
        return;
      }

      Names names = null;
      try
      {
        names = workbook.Names;
        var cachedNamedRanges = new Dictionary<string, List<string>>();

        // Count is read once before the loop, because nothing is deleted here, so the indexes stay
        // stable.
        int namesCount = names.Count;

        for (var i = 1; i <= namesCount; i++)
        {
          Name name = names.Item(i);
          var nameString = name.Name;
          try
          {
            // OnWorkbookLoad runs the #REF! cleanup first, so this filter mainly covers names that
            // broke between the two calls.
            if (!name.Value.Contains("#REF!"))
            {
              var nameSplit = name.Name.Split('!');
              var nameWrangled = nameSplit.Length > 1
                ? nameSplit[1]
                : nameSplit[0];

              if (cachedNamedRanges.ContainsKey(nameWrangled))
              {
                cachedNamedRanges[nameWrangled].Add(name.Name);
              }
              else
              {
                cachedNamedRanges.Add(nameWrangled, new List<string> { name.Name });
              }
            }
          }
          catch (Exception e)
          {
            Log.Error(e, "Error whilst loading named ranges from active workbook.");
          }
          finally
          {
            ComHelper.ReleaseCom(ref name, "name " + nameString);
          }
        }

        if (NamedRanges == null) NamedRanges = new Dictionary<string, Dictionary<string, List<string>>>();
        // The snapshot replaces any earlier one for this workbook, so names removed since the last
        // load do not linger.
        if (NamedRanges.ContainsKey(workbook.Name))
        {
          NamedRanges[workbook.Name] = cachedNamedRanges;
        }
        else
        {
          NamedRanges.Add(workbook.Name, cachedNamedRanges);
        }
      }

      catch (Exception e) when (e.HResult == Constants.ExcelHResultErrors.ExcelClosing)
      {
        LogBootstrapper.AddThreadDetails(Log.Logger).Warning(e, "User tried to close workbook during named range load.");
      }
      catch (Exception e)
      {
        Log.Error(e, "Error while logging named ranges from active workbook.");
      }
      finally
      {
        ComHelper.ReleaseCom(ref names, "names");
      }
    }

    /// <summary>
    /// Returns early for a null workbook or config, or when this config has already run its load
    /// steps.
    /// </summary>
    internal static async Task OnWorkbookLoad(Workbook workbook, WorkbookConfig config)
    {
      if (config == null || config.LoadingActionsPerformed || workbook == null)
      {
        return;
      }

      Log.Debug("Performing workbook first load actions for {workbookName}. {@config}.", workbook.Name, config);

      // The flag is set before any awaited work, so a second call arriving while this one is
      // suspended returns early, and a failure part-way does not cause a rerun.
      config.SetLoadingActionsPerformed();

      try
      {
         config.ExecutePropertyMigration(workbook);
        
          // PropertyOnly workbooks stop after migration: no login, named-range work, navigation,
          // update check or recalculation.
          if(config.ApplicationType.Mode == Mode.PropertyOnly)
              return;

          if (IsIxdavels)
          {
              Log.Information("Check and Load Workbook: force save prompt");
              workbook.Saved = false;
          }

          // The template house and workpaper status are only loaded after a successful silent
          // login; the remaining steps run either way.
          if (await LicensingService.AttemptSilentLoginAsync())
          {
              await WorksheetRepository.GetHouse(config.ProductNumber, config.Period).Initialise();
              config.SetWorkpaperStatus(await WorkpaperService.GetStatusAsync(config.Id));
          }

          // Broken names are deleted first, then the snapshot is taken of what remains.
          CleanNamedRangesWithReferenceErrorsFromWorkbook(workbook);
          LoadNamedRangesForWorkbook(workbook);
          AssignFirmName(workbook);

          ExecuteOpenToHomeOrIndex(workbook, config);

          SetRecFieldCache(workbook);

          // Returns at once after its first run in the process or when autoUpdate is off.
          await CheckForUpdate();
          UserActions.Calculate(AddinModule.CurrentInstance.ExcelApp, "OnWorkbookLoad");

          // HideSystemSheet acts on Excel's active workbook, not on the workbook parameter.
          HideSystemSheet("HNSW_StatusLog");
          HideSystemSheet("HNSW_ItemsCount");

      }
      catch (Exception e) when (e.HResult == Constants.ExcelHResultErrors.ExcelAccessedFromAnotherThread)
      {
        // This thread-access error is only logged as a warning; any other error shows a message
        // box and is logged as fatal, and since the flag is already set, the load steps are not
        // retried.
        Log.Warning("Accessed from separate thread error on work book load");
      }
      catch (Exception e)
      {
        MessageBox.Show("Sorry we had trouble loading the GalsaLia Smart Workpapers Add-in. " + e.Message);
        Log.Fatal(e, "Error while loading the GalsaLia Smart Workpapers Add-in.");
      }

    }

    /// <summary>
    /// Acts only when OpenToHomeOrIndex is on and the workbook is in Index mode: an empty Cl_Name
    /// or "enter name here" (any case) opens Home, any other text opens Index. Errors are swallowed
    /// so navigation never blocks loading.
    /// </summary>
    static void ExecuteOpenToHomeOrIndex(Workbook workbook, WorkbookConfig config)
    {
        if (!OpenToHomeOrIndex || config.ApplicationType.Mode != Mode.Index)
            return;

        Log.Information("Execute Open to Home or Index");

        Range clNameRange = null;

        try
        {
            clNameRange = RangeUtils.GetNamedRange(workbook, "Cl_Name");
            // A missing range or an empty cell gives null, which the blank check below sends to
            // Home.
            string entityName = ((object)clNameRange?.get_Value(Type.Missing))?.ToString();

            if (string.IsNullOrWhiteSpace(entityName) || entityName.Equals("enter name here", StringComparison.InvariantCultureIgnoreCase))
            {
                GoToSheet("Home", workbook);
            }
            else
            {
                GoToSheet("Index", workbook);
            }

        }
        catch
        {
            /* Ignore if anything went wrong */
        }
        finally
        {
            ComHelper.ReleaseCom(ref clNameRange, "range");
        }
    }

    /// <summary>
    /// Does nothing when the active sheet is not a Worksheet or is already the target. An exception
    /// from the lookup or Activate propagates to ExecuteOpenToHomeOrIndex, which ignores it.
    /// </summary>
    private static void GoToSheet(string sheetName, Workbook workbook)
    {
        object activeSheetObject = workbook.ActiveSheet;
        Worksheet sheet = null;

        try
        {
            var activeSheet = activeSheetObject as Worksheet;

            if (activeSheet != null && activeSheet.Name != sheetName)
            {
                sheet = SheetUtils.GetSheetFromName(workbook, sheetName, false);
                sheet.Activate();
            }
        }
        finally
        {
            // reportOnNulls is false because sheet stays null whenever no switch was needed.
            ComHelper.ReleaseCom(ref sheet, "activeSheet", false);
            ComHelper.ReleaseCom(ref activeSheetObject, "activeSheetObject");
        }
    }

    /// <summary>
    /// The result of the check is kept in _updaterResult for InstallUpdate, and the status bar
    /// shows progress while the check runs.
    /// </summary>
    private static async Task CheckForUpdate()
    {
        if (!RunAutoUpdate || HasRunAutoUpdate) return;

        try
        {
            SetStatusBar("Updating add-in...");

            if (_updaterClient == null)
            {
                CreateUpdaterClient();
            }

            using (_updaterClient)
            {
                _updaterResult = await _updaterClient.CheckForUpdateAsync();

                if (_updaterResult == null)
                {
                    _updaterClient.Dispose();
                }
            }
            // The finally block clears the status bar again, so the message is removed even when
            // the check throws; ClearStatusBar catches its own errors.
            ClearStatusBar();
        }
        catch (Exception updateException)
        {
            Log.Error(updateException, "Error checking for update.");
        }
        finally
        {
            // ReSharper disable once EmptyGeneralCatchClause
            try
            {
                ClearStatusBar();
            }
            catch
            {
                //Do nothing, we tried
            }

            HasRunAutoUpdate = true;
        }
    }

    /// <summary>
    /// Returns false when no update result is held, for example when the check never ran or found
    /// nothing; otherwise it installs the downloaded file for its track.
    /// </summary>
    public static bool InstallUpdate()
    {
      if (_updaterResult == null) return false;

      var result = _updaterClient.InstallUpdate(_updaterResult.FilePath, _updaterResult.UpdaterTrack);
      _updaterClient.Dispose();
      return result;
    }

    /// <summary>
    /// Each setting is read in its own try block; a missing key throws on .Value and is caught,
    /// keeping the default: false, the built-in version path, or "stable".
    /// </summary>
    private static void CreateUpdaterClient()
    {
      bool installToRoaming = false;

      try
      {
        installToRoaming = Settings.AppSettings.Settings["installToRoaming"].Value.ToLower() == "true";
      }
      catch { }

      string AutoUpdateVersionPath = "https://updates.example/files/workpapers-version.json";
      try
      {
        AutoUpdateVersionPath = Settings.AppSettings.Settings["AutoUpdateVersionPath"].Value;
      }
      catch { }

      string AutoUpdateTrack = "stable";
      try
      {
        AutoUpdateTrack = Settings.AppSettings.Settings["AutoUpdateTrack"].Value;
      }
      catch { }

      // The roaming flag is passed to UpdaterClient as its activation query text, and is empty
      // when roaming is off.
      string activationUriQuery = installToRoaming ? "\\Roaming=true" : string.Empty;

      _updaterClient = new UpdaterClient(Assembly.GetExecutingAssembly(), AutoUpdateVersionPath, AutoUpdateTrack, activationUriQuery, "", "A new version of the Smart Workpapers Add-in has been downloaded. We recommend restarting Excel to install new version.", 0);
    }

    /// <summary>
    /// Calls to this method, including their arguments, are compiled away unless ADDINRELEASE or
    /// IXDAVELS is defined.
    /// </summary>
    [Conditional("ADDINRELEASE"),Conditional("IXDAVELS")]
    static void HideSystemSheet(string name)
    {
      // Looking up a sheet name that does not exist throws, and the error is ignored. Very hidden
      // sheets cannot be unhidden from Excel's Unhide dialog.
      var activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
      Sheets sheets = activeWorkbook.Worksheets;
      Worksheet sheet = null;
      try
      {
        sheet = sheets[name] as Worksheet;
        if (sheet != null)
        {
          sheet.Visible = XlSheetVisibility.xlSheetVeryHidden;
        }
      }
      catch { /* don't need this to work, just ignore errors */ }
      finally
      {
        ComHelper.ReleaseCom(ref sheet, "sheet");
        ComHelper.ReleaseCom(ref sheets, "sheets");
        ComHelper.ReleaseCom(ref activeWorkbook, "activeWorkbook");
      }
    }

    /// <summary>
    /// Makes the active workbook's config current, updates the ribbon for its application type,
    /// then awaits the first-load steps; for non-Starter products it refreshes the displayed status
    /// afterwards.
    /// </summary>
    internal static async Task AssignActiveWorkbookConfig()
    {
      var activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;

      if (activeWorkbook == null)
      {
        Log.Debug("There is no active workbook to assign config to.");
        return;
      }

      try
      {
        var config = GetWorkbookConfig(activeWorkbook);
        if (config == null) return;

        WorkbookConfig = config;

        AddinModule.CurrentInstance.UpdateRibbon(config.ApplicationType);

        Log.Debug("Assigned Active Workbook details {@config}", config);

        await OnWorkbookLoad(activeWorkbook, config);

        if (config.ApplicationType.ProductType != ProductType.Starter) // GalsaLia Lite
        {
          AddinModule.CurrentInstance.RefreshDisplayedStatus();
        }
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to assign active workbook config for {activeWorkbook}", activeWorkbook.Name);
      }
      finally
      {
        ComHelper.ReleaseCom(ref activeWorkbook, "activeWorkbook \"" + activeWorkbook.Name + "\"");
      }
    }

    /// <summary>
    /// Configs are matched by workbook name, so reopening or reactivating a workbook with the same
    /// name returns the same object, and its LoadingActionsPerformed flag keeps OnWorkbookLoad from
    /// running twice. A null workbook, or an error, yields a blank config that is not added to the
    /// list.
    /// </summary>
    internal static WorkbookConfig GetWorkbookConfig(Workbook workbook)
    {
      try
      {
        if (workbook == null) return WorkbookConfig.CreateBlankWorkbookConfig();

        var workbookName = workbook.Name;

        var config = WorkbookConfigs.FirstOrDefault(w => w.WorkbookName == workbookName);

        if (config != null) return config;

        var newConfig = WorkbookConfig.CreateWorkbookConfig(workbook);
        WorkbookConfigs.Add(newConfig);

        return newConfig;
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to get WorkbookConfig.");
        return WorkbookConfig.CreateBlankWorkbookConfig();
      }
    }

    /// <summary>
    /// Returns the first config with this workbook's name and removes every config with that name,
    /// so the next GetWorkbookConfig builds a fresh config and the first-load steps run again.
    /// </summary>
    internal static WorkbookConfig RemoveWorkbookConfig(Workbook workbook)
    {
      if (workbook == null) return null;
      try
      {
        var removeWorkbookConfig = WorkbookConfigs.FirstOrDefault(w => w.WorkbookName == workbook.Name);
        WorkbookConfigs.RemoveAll(w => w.WorkbookName == workbook.Name);
        Log.Debug("Removed workbook config");
        return removeWorkbookConfig;
      }
      catch (Exception e)
      {
        Log.Error(e, "Error removing workbook config from list");
      }

      return null;

    }

    /// <summary>
    /// Installs the forms context only on a thread that has none; an existing context is left in
    /// place.
    /// </summary>
    internal static void EnsureSynchronisationContextExists()
    {
      if (SynchronizationContext.Current == null)
      {
        SynchronizationContext.SetSynchronizationContext(SynchronisationContext);
      }
    }

    /// <summary>
    /// Errors from Excel, such as a busy or closing application, are logged as warnings and not
    /// rethrown.
    /// </summary>
    public static void SetStatusBar(string value)
    {
      try
      {
        AddinModule.CurrentInstance.ExcelApp.StatusBar = value;
      }
      catch (Exception ex)
      {
        LogBootstrapper.AddThreadDetails(Log.Logger)
          .Warning(ex, "Error while setting status bar");
      }
    }

    public static void ClearStatusBar()
    {
      try
      {
        // Assigning false rather than an empty string hands the status bar back to Excel's own
        // messages.
        AddinModule.CurrentInstance.ExcelApp.StatusBar = false;
      }
      catch (Exception ex)
      {
        LogBootstrapper.AddThreadDetails(Log.Logger)
          .Warning(ex, "Error while clearing status bar");
      }
    }
  }
}
