/*
 * Shows a filtered list of worksheet templates from the shared TemplatesHouse and returns the
 * user's choice through SelectionResult. Worksheets is recomputed on every read from the section,
 * the entity type and the search text. For that reason, SearchString and the catalogue's
 * WorksheetsLoaded event raise change notices for it. Add and Cancel both fill in SelectionResult
 * and pass it to Utils.HandleUiResponse, so the caller must set SelectionResult before either
 * button is clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Lists the product's template worksheets of the record's section that suit the workbook's
    /// entity type, filtered by the search text; the one chosen is handed to
    /// Utils.HandleUiResponse to be inserted.
    /// </summary>
    internal partial class AddWorksheet : IWorkpaperResultUi, INotifyPropertyChanged
    {
        private readonly string _section;
        private readonly WorkpaperEntityType _entityType;
        private readonly TemplatesHouse _house;
        private string _searchString;
        private string _error;
        private bool _isLoading;

        public WorkpaperSelectionResult SelectionResult { get; set; }

        /// <summary>
        /// When a section is given, templates with no Section are left out. A template flagged
        /// FilterByEntityTypes but with a null EntityTypes list is still offered. The search
        /// matches DefaultTitle in the current culture, ignoring case, so "bank" finds "Bank
        /// Reconciliation". Once any search text is entered, an untitled template never matches.
        /// </summary>
        public IEnumerable<WorkpaperTemplateDetailed> Worksheets => _house.Worksheets
            .Where(w => string.IsNullOrEmpty(_section) || w.Section?.Reference == _section)
            // Templates limited to some entity types are only offered to those.
            .Where(w => !w.FilterByEntityTypes || w.EntityTypes == null || w.EntityTypes.Any(t => t.WorkpaperEntityType == _entityType))
            .Where(w => string.IsNullOrEmpty(_searchString) || (w.DefaultTitle ?? string.Empty).Contains(_searchString, StringComparison.CurrentCultureIgnoreCase))
            .ToList();

        /// <summary>
        /// Raises no change notice, so setting it from code does not update the view.
        /// </summary>
        public WorkpaperTemplateDetailed SelectedWorksheet { get; set; }

        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                OnPropertyChanged();
                // Worksheets depends on the search text, so the list is told to refresh too.
                OnPropertyChanged(nameof(Worksheets));
            }
        }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public AddWorksheet(string section, WorkpaperEntityType entityType)
        {
            _section = section;
            _entityType = entityType;
            _house = AppState.TemplatesHouse;

            // Set before InitializeComponent so bindings resolve against this view from the start.
            DataContext = this;
            InitializeComponent();

            // The catalogue may still be loading; the list fills in when it has.
            IsLoading = !_house.WorksheetsHaveLoaded;
            // Shows any error from an earlier load straight away.
            Error = _house.ErrorLoadingWorksheets;
            _house.WorksheetsLoaded += House_WorksheetsLoaded;
            // Unsubscribing on Unloaded stops the shared catalogue from holding the closed view
            // through its event.
            Unloaded += (sender, e) => _house.WorksheetsLoaded -= House_WorksheetsLoaded;
        }

        private void House_WorksheetsLoaded(object sender, EventArgs e)
        {
            // The event can come from another thread, so the updates run on this view's thread,
            // where the bindings live.
            Dispatcher.Invoke(() =>
            {
                IsLoading = false;
                Error = _house.ErrorLoadingWorksheets;
                OnPropertyChanged(nameof(Worksheets));
            });
        }

        private async void Add_Click(object sender, RoutedEventArgs e)
        {
            // With nothing chosen, SelectionResult is left untouched and only an error is shown.
            if (SelectedWorksheet == null)
            {
                Error = "Please select a worksheet first.";
                return;
            }

            SelectionResult.WorkpaperType = WorkpaperType.Worksheet;
            SelectionResult.TemplateDetailedWorkpaper = SelectedWorksheet;
            await Utils.HandleUiResponse(SelectionResult);
        }

        private async void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A cancel is still reported as a result, typed SelectionCancelled.
            SelectionResult.WorkpaperType = WorkpaperType.SelectionCancelled;
            await Utils.HandleUiResponse(SelectionResult);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
