/*
 * Backs the Melrivex dataset picker. LoadData fetches the accounting file's datasets, then
 * restores the dataset, comparative dataset and period saved in the active workbook. Setting
 * Dataset resets StartDate and EndDate to that dataset's range, so restored workbook dates must be
 * applied after the dataset, which LoadWorkpaperSavedData does. LoadCommand shares this view
 * model: it reads the chosen values, writes them into SelectionDetails and closes Window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.MelrivexCirrus;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Views.Melrivex
{
  public class MelrivexDataViewModel : ViewModelBase
  {
    /// <summary>
    /// This is public so that LoadCommand can set DialogResult and close the dialog.
    /// </summary>
    public readonly Window Window;
    public readonly ConnectionSelectionDetails SelectionDetails;
    private readonly MelrivexService _melrivexService;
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
        // Every assignment, including null, overwrites both dates with the new dataset's range.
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
        // VarianceRelevant is derived from CompareDataset, so its change is raised here as well,
        // which lets the variance option update.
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

    public MelrivexDataViewModel(Window window, ConnectionSelectionDetails details, MelrivexService service)
    {
      Window = window;
      SelectionDetails = details;
      _melrivexService = service;
      LoadCommand = new LoadCommand(this);
    }

    /// <summary>
    /// Set data for view.
    /// </summary>
    public async Task LoadData()
    {
      IsLoading = true;
      try
      {
        // FileId must be a GUID string; a malformed value throws, and the catch shows the error in
        // ErrorMessage.
        Datasets = await _melrivexService.GetDatasets(new Guid(SelectionDetails.AccountingFile.FileId));
        LoadWorkpaperSavedData();
      }
      catch (Exception e)
      {
        Log.Error(e, $"Error retrieving Melrivex datasets from workpapers add-in.");
        ErrorMessage = e.GetBestMessage();
      }
      finally
      {
        IsLoading = false;
      }
    }

    /// <summary>
    /// Load dataset and date range if data has been opened before.
    /// Used as a convenience to users. 
    /// </summary>
    private void LoadWorkpaperSavedData()
    {
      var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
      try
      {
        // These values are read from named ranges in the workbook; a value that is not a GUID
        // leaves the current selection unchanged.
        var datasetIdKeyValue = RangeUtils.GetRangeValue<string>(workbook, "Cl_DatasetId");
        var comparativeDatasetIdKeyValue = RangeUtils.GetRangeValue<string>(workbook, "Cl_ComparativeDatasetId");

        if (Guid.TryParse(datasetIdKeyValue, out var datasetId))
        {
          // If the saved id is not in the fetched list, Dataset becomes null, which also clears
          // the dates.
          Dataset = Datasets.FirstOrDefault(d => d.Id == datasetId);
        }
        if (Guid.TryParse(comparativeDatasetIdKeyValue, out var comparativeDatasetId))
        {
          CompareDataset = Datasets.FirstOrDefault(d => d.Id == comparativeDatasetId);
        }
        // The workbook dates replace the defaults the Dataset setter just applied; if no dataset
        // was restored, the dates are left as they were.
        if (Dataset != null)
        {
          StartDate = DateUtils.GetWorkbookStartDate(workbook);
          EndDate = DateUtils.GetWorkbookEndDate(workbook);
        }
      }
      catch (Exception e)
      {
        Log.Error(e, $"Error retrieving dates while defaulting period for Melrivex.");
        // On any failure the dates fall back to the selected dataset's full range, or to null when
        // no dataset is selected.
        SetDefaultDates(Dataset);
      }
      finally
      {
        // Releases the COM reference to the active workbook whether or not restoring succeeded.
        ComHelper.ReleaseCom(ref workbook, "workbook", true);
      }
    }

    /// <summary>
    /// Default to dataset's start date and end date.
    /// </summary>
    private void SetDefaultDates(Dataset dataset)
    {
      if (dataset == null)
      {
        StartDate = null;
        EndDate = null;
        return;
      }
      StartDate = dataset.StartDate;
      EndDate = dataset.EndDate;
    }
  }
}
