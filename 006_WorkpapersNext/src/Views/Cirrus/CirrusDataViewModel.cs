/*
 * Holds the state of a dialog where the user picks a Cirrus dataset, an optional comparative
 * dataset and a date period. LoadData fetches the datasets for the selected accounting file. It
 * then preselects the dataset ids and period that the active Excel workbook stored in its named
 * ranges. Choosing a dataset resets the period to that dataset's own start and end dates.
 * LoadCommand reads these properties, validates them, writes them into SelectionDetails and then
 * closes Window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Serilog;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Common;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Views.Cirrus
{
    public class CirrusDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept so LoadCommand can set the dialog result and close the window.
        /// </summary>
        public readonly Window Window;
        public readonly ConnectionSelectionDetails SelectionDetails;

        private readonly CirrusService _cirrusService;

        private List<DatasetWithIcon> _datasets;
        private Dataset _dataset;
        private Dataset _compareDataset;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isLoading;
        private string _errorMessage;
        private bool _showVariance;

        public List<DatasetWithIcon> Datasets
        {
            get => _datasets;
            set
            {
                _datasets = value;
                OnPropertyChanged(nameof(Datasets));
            }
        }

        public Dataset Dataset
        {
            get => _dataset;
            set
            {
                _dataset = value;
                OnPropertyChanged(nameof(Dataset));
                // Every dataset change, including one made by LoadWorkpaperSavedData, replaces
                // both dates with the dataset's range, or clears them when the new value is null.
                SetDefaultDates(value);
            }
        }

        public Dataset CompareDataset
        {
            get => _compareDataset;
            set
            {
                _compareDataset = value;
                OnPropertyChanged(nameof(CompareDataset));
                // VarianceRelevant is computed from CompareDataset, so the view is told here that
                // it may have changed too.
                OnPropertyChanged(nameof(VarianceRelevant));
            }
        }

        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        public bool ShowVariance
        {
            get => _showVariance;
            set
            {
                _showVariance = value;
                OnPropertyChanged(nameof(ShowVariance));
            }
        }

        public bool VarianceRelevant => CompareDataset != null;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public LoadCommand LoadCommand { get; set; }

        public CirrusDataViewModel(Window window, ConnectionSelectionDetails details, CirrusService service)
        {
            Window = window;
            SelectionDetails = details;

            _cirrusService = service;

            LoadCommand = new LoadCommand(this);
        }

        /// <summary>
        /// IsLoading is true for the whole fetch. Any failure, including a FileId that isn't a
        /// valid GUID, is logged and shown through ErrorMessage rather than thrown to the view's
        /// Loaded handler.
        /// </summary>
        public async System.Threading.Tasks.Task LoadData()
        {
            IsLoading = true;
            try
            {
                Datasets = await _cirrusService.GetDatasets(new Guid(SelectionDetails.AccountingFile.FileId));
                // Runs only after Datasets is set, because the saved ids are looked up in that
                // list.
                LoadWorkpaperSavedData();
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error retrieving Active Ledger datasets from workpapers add-in.");
                ErrorMessage = ex.GetBestMessage();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Restores an earlier choice from the active workbook, whose named ranges Cl_DatasetId and
        /// Cl_ComparativeDatasetId hold ids as text. An id that doesn't parse is ignored, and one
        /// that parses but isn't in Datasets sets the property to null. The workbook's own start
        /// and end dates are used only when a dataset was matched, and they override the defaults
        /// the Dataset setter applied.
        /// </summary>
        private void LoadWorkpaperSavedData()
        {
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;

            try
            {
                var datasetIdVal = workbook.GetRangeValue<string>("Cl_DatasetId");
                var comparativeDatasetIdVal = workbook.GetRangeValue<string>("Cl_ComparativeDatasetId");

                if (Guid.TryParse(datasetIdVal, out var datasetId))
                {
                    Dataset = Datasets.FirstOrDefault(d => d.Id == datasetId);
                }

                if (Guid.TryParse(comparativeDatasetIdVal, out var comparativeDatasetId))
                {
                    CompareDataset = Datasets.FirstOrDefault(d => d.Id == comparativeDatasetId);
                }

                if (Dataset != null)
                {
                    StartDate = workbook.GetWorkbookStartDate();
                    EndDate = workbook.GetWorkbookEndDate();
                }
            }
            catch (System.Exception ex)
            {
                // If reading a range or the workbook dates fails, the period falls back to the
                // current dataset's range, or to no dates when no dataset is selected.
                Log.Error(ex, "Error retrieving dates while defaulting period for Active Ledger.");
                SetDefaultDates(Dataset);
            }
            finally
            {
                // The workbook COM reference is released whether or not the reads succeeded.
                ComHelper.ReleaseCom(ref workbook, nameof(workbook));
            }
        }

        private void SetDefaultDates(Dataset dataset)
        {
            if (dataset == null)
            {
                StartDate = null;
                EndDate = null;
            }
            else
            {
                StartDate = dataset.StartDate;
                EndDate = dataset.EndDate;
            }
        }
    }
}
