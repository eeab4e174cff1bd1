/*
 * Builds the list of auto-insert suggestions when the panel loads, and again whenever a prior year
 * workbook is picked. LoadSuggestions waits for the destination workbook's worksheet catalogue. It
 * then feeds an AutoInsertSuggestionBuilder with section names, opening balance suggestions from
 * the import workbook and, if enabled, AI suggestions, and binds the groups it builds. Remove
 * edits those groups in place. Proceed passes the distinct remaining records, together with the
 * shared parameters, to AutoInsertLoading. No thanks disposes the parameters and hides the panel.
 * Both buttons report usage against the count suggested at load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.AutoInserts;
using Workpapers.Next.Utilities.AutoInserts.Model;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Views.AutoInsert;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// The auto-insert panel: it suggests the workpapers to add to the workbook, rolled over from a
    /// prior year workbook the user picks and, when asked for, from the AI service, grouped by
    /// section and account. The user removes what is not wanted and proceeds to AutoInsertLoading,
    /// which inserts the rest.
    /// </summary>
    internal partial class AutoInsertOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with AutoInsertLoading on Proceed; this panel disposes it only on No thanks.
        /// </summary>
        private readonly AutoInsertUiParameters _parameters;
        private readonly bool _showAiOptions;
        private bool _worksheetsLoading;
        private bool _suggestionsLoading;
        private string _error;
        private ObservableCollection<IAutoInsertGroup> _worksheetsToAdd = new ObservableCollection<IAutoInsertGroup>();
        /// <summary>
        /// Total of records across all groups right after the last load, before any removal; used
        /// only for usage reporting.
        /// </summary>
        private int _startingAutoInserts;
        /// <summary>
        /// Set only when AI options are shown, so it stays false otherwise.
        /// </summary>
        private bool _hasAiSuggestions;

        public bool WorksheetsLoading
        {
            get => _worksheetsLoading;
            set
            {
                _worksheetsLoading = value;
                OnPropertyChanged(nameof(WorksheetsLoading));
                // IsLoading is derived from both flags, so it is announced with each.
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool SuggestionsLoading
        {
            get => _suggestionsLoading;
            set
            {
                _suggestionsLoading = value;
                OnPropertyChanged(nameof(SuggestionsLoading));
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsLoading => WorksheetsLoading || SuggestionsLoading;

        /// <summary>
        /// Derived from Error, which raises its notice.
        /// </summary>
        public bool IsError => !string.IsNullOrEmpty(Error);

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(IsError));
            }
        }

        public string ImportWorkbookName => _parameters.ImportWorkbookName?.Name ?? "No prior year workbook chosen";

        public ObservableCollection<IAutoInsertGroup> WorksheetsToAdd
        {
            get => _worksheetsToAdd;
            set
            {
                _worksheetsToAdd = value;
                OnPropertyChanged(nameof(WorksheetsToAdd));
            }
        }

        public AutoInsertOptions(AutoInsertUiParameters parameters, bool showAiOptions)
        {
            _parameters = parameters;
            _showAiOptions = showAiOptions;
            DataContext = this;
            InitializeComponent();
        }

        private async void AutoInsertOptions_OnLoaded(object sender, RoutedEventArgs e)
        {
            await LoadSuggestions();
        }

        private async Task LoadSuggestions()
        {
            // Clears the previous error so that a reload after picking a workbook starts clean.
            Error = null;
            WorksheetsLoading = true;
            try
            {
                var house = AppState.WorksheetRepository.GetHouse(_parameters.DestinationWorkbook);
                await house.Initialise();
                // A load already under way is not waited for by Initialise, so its end is waited
                // for here.
                for (var tries = 0; !house.WorksheetsHaveLoaded && tries < 100; tries++)
                {
                    // After 100 waits of 100 ms (about ten seconds), loading goes on even if the
                    // catalogue has not finished.
                    await Task.Delay(100);
                }

                if (!string.IsNullOrEmpty(house.ErrorLoadingWorksheets))
                {
                    // Thrown so that a load error reaches the catch below, which shows it and
                    // builds no suggestions.
                    throw new Exception(house.ErrorLoadingWorksheets);
                }

                WorksheetsLoading = false;
                SuggestionsLoading = true;

                var builder = new AutoInsertSuggestionBuilder(house, _parameters.DestinationWorkbook)
                    .AddSectionNames(await GetSections());

                if (_parameters.HasOpeningBalances)
                {
                    AddOpeningBalanceSuggestions(builder);
                }

                if (_showAiOptions)
                {
                    var aiSuggestions = await builder.GetAiSuggestionsAsync();
                    // A null or empty AI result counts as having no AI suggestions. The null is
                    // swapped for an empty list, so the builder always gets a list.
                    _hasAiSuggestions = aiSuggestions?.Any() == true;
                    builder.AddSuggestionsFromAi(aiSuggestions ?? new List<DTOs.AutoInsert.AutoInsertSuggestion>());
                }

                // A new collection replaces the old groups in one notice on each reload.
                WorksheetsToAdd = new ObservableCollection<IAutoInsertGroup>(builder.Build());
                // Example: groups of 2, 4 and 1 records give 7. A record held by two groups counts
                // twice here, unlike Proceed, which takes distinct records.
                _startingAutoInserts = WorksheetsToAdd.Sum(g => g.AutoInserts.Count);
            }
            catch (Exception ex)
            {
                // On any failure above, WorksheetsToAdd keeps whatever list it had before.
                Log.Error(ex, "Error preparing auto insert suggestions");
                Error = ex.GetBestMessage();
            }
            finally
            {
                // Both flags are cleared whichever stage failed.
                WorksheetsLoading = false;
                SuggestionsLoading = false;
            }
        }

        /// <summary>
        /// Section names only label the groups, so without them the groups keep their references.
        /// </summary>
        private async Task<List<SectionDto>> GetSections()
        {
            try
            {
                return await new AutoInsertServices().GetSections(_parameters.DestinationConfig.ProductNumber) ?? new List<SectionDto>();
            }
            catch (Exception ex)
            {
                // Only a warning: the suggestions still load, without section names.
                Log.Warning(ex, "Unable to get section names for auto inserts");
                return new List<SectionDto>();
            }
        }

        private void AddOpeningBalanceSuggestions(AutoInsertSuggestionBuilder builder)
        {
            // alreadyOpen tells whether the user already had this workbook open, which decides how
            // it is let go below.
            var importWorkbook = WorkbookUtils.OpenWorkbook(AddinModule.CurrentInstance.ExcelApp, _parameters.ImportWorkbookName.Value, out var alreadyOpen, true);
            try
            {
                builder.AddSuggestionsFromOpeningBalances(importWorkbook);
            }
            finally
            {
                // Only a workbook opened here is closed; one the user had open stays open.
                if (alreadyOpen)
                {
                    ComHelper.ReleaseCom(ref importWorkbook, "importWorkbook", false);
                }
                else
                {
                    WorkbookUtils.CloseWorkbook(ref importWorkbook);
                }
            }
        }

        private async void ChoosePriorYear_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Excel workbooks|*.xlsx;*.xlsm;*.xls|All files|*.*" };
            // Cancelling or closing the dialog keeps the current choice and does not reload.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // The full path is kept for opening the workbook; the file name alone is kept for
            // display.
            _parameters.SetImportWorkbookName(WorkbookName.Create(dialog.FileName, Path.GetFileName(dialog.FileName)));
            OnPropertyChanged(nameof(ImportWorkbookName));
            // Reloads so that opening balance suggestions come from the newly chosen workbook.
            await LoadSuggestions();
        }

        private async void Remove_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is its row's record; a click from anything else is ignored.
            if (!((sender as FrameworkElement)?.DataContext is AutoInsertRecord record))
            {
                return;
            }

            // Iterates a copy because emptied groups are removed from WorksheetsToAdd inside the
            // loop.
            foreach (var group in WorksheetsToAdd.ToList())
            {
                // The record is removed from every group that holds it. Each removal is reported
                // with the group cast as an account or as a section; the cast that does not fit
                // gives null.
                if (group.AutoInserts.Remove(record))
                {
                    await UsageReporting.ReportAsync(new AutoInsertRemoveSuggestionEvent(_parameters.SessionId, _parameters.DestinationConfig.ProductNumber, record,
                        group as AutoInsertAccount, group as AutoInsertSection));
                }

                // Any group left empty is dropped, including one emptied by an earlier removal.
                if (!group.AutoInserts.Any())
                {
                    WorksheetsToAdd.Remove(group);
                }
            }

            // The groups' lists are plain lists, so the view is given the groups afresh.
            WorksheetsToAdd = new ObservableCollection<IAutoInsertGroup>(WorksheetsToAdd);
        }

        private async void Proceed_Click(object sender, RoutedEventArgs e)
        {
            // A record may sit in more than one group but is inserted once.
            var records = WorksheetsToAdd.SelectMany(g => g.AutoInserts).Distinct().ToList();

            // Reports the count suggested at load against the count going ahead; for example, 7
            // suggested with 2 removed reports 5.
            await UsageReporting.ReportAsync(new AutoInsertActionEvent(_parameters.SessionId, _parameters.DestinationConfig, AutoInsertScreen.AutoInsertOptions,
                AutoInsertAction.Proceed, _parameters.HasOpeningBalances, _hasAiSuggestions, _startingAutoInserts, records.Count));

            // The parameters go on to AutoInsertLoading undisposed. If there is no main pane,
            // nothing is shown.
            Utils.GetMainPane()?.ShowPanel(new AutoInsertLoading(records, _parameters));
        }

        private async void NoThanks_Click(object sender, RoutedEventArgs e)
        {
            // Reports 0 records going ahead, since nothing is inserted.
            await UsageReporting.ReportAsync(new AutoInsertActionEvent(_parameters.SessionId, _parameters.DestinationConfig, AutoInsertScreen.AutoInsertOptions,
                AutoInsertAction.Cancel, _parameters.HasOpeningBalances, _hasAiSuggestions, _startingAutoInserts, 0));

            // The parameters are not used again after this point.
            _parameters.Dispose();
            Utils.GetMainPane()?.HidePanel();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
