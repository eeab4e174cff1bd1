/*
 * Checks the dataset picker's choices and, if they pass, copies them into the shared
 * ConnectionSelectionDetails and closes the dialog with a true result. Each check sets
 * ErrorMessage and stops at the first failure, so only one problem shows at a time. CanExecute
 * only requires a dataset and both dates to be set; the date range rules run only when the command
 * executes.
 */
using System;
using Serilog;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Melrivex
{
  public class LoadCommand : CommandBase
  {
    private readonly MelrivexDataViewModel _viewModel;

    /// <summary>
    /// LoadCommand: Used as a command for loading a Melrivex data into workpapers.
    /// </summary>
    public LoadCommand(MelrivexDataViewModel viewModel)
    {
      _viewModel = viewModel;
    }

    /// <summary>
    /// Execute the command to return a Melrivex dataset from the add-in.
    /// </summary>
    public override void Execute(object parameter)
    {
      if (!Validate())
      {
        return;
      }

      var details = _viewModel.SelectionDetails;
      // Validate has already rejected null dates, so .Value cannot throw here.
      details.StartDate = _viewModel.StartDate.Value;
      details.EndDate = _viewModel.EndDate.Value;
      // Variance depends on comparatives, so ShowVariance is ignored unless a comparative dataset
      // is chosen.
      details.ShowComparatives = _viewModel.CompareDataset != null;
      details.ShowVariance = details.ShowComparatives && _viewModel.ShowVariance;
      // These ids are used later by MelrivexService, for example in the from-dataset client
      // details request.
      details.CirrusDatasetId = _viewModel.Dataset.Id;
      details.CirrusComparativeDatasetId = _viewModel.CompareDataset?.Id;

      try
      {
        _viewModel.Window.DialogResult = true;
        _viewModel.Window.Close();
      }
      catch (Exception e)
      {
        Log.Error(e, $"Error closing window.");
        _viewModel.ErrorMessage = $"Error closing window";
      }
    }

    private bool Validate()
    {
      // Clearing the message first removes a stale error from an earlier attempt.
      _viewModel.ErrorMessage = null;
      if (_viewModel.Dataset == null)
      {
        _viewModel.ErrorMessage = "Please select a dataset";
        return false;
      }
      if (_viewModel.StartDate == null)
      {
        _viewModel.ErrorMessage = "Please select a Start Date";
        return false;
      }
      // The bounds are inclusive: a start date equal to the dataset's EndDate passes, and one day
      // later fails.
      if (_viewModel.StartDate < _viewModel.Dataset.StartDate || _viewModel.StartDate > _viewModel.Dataset.EndDate)
      {
        _viewModel.ErrorMessage = "Start Date must exist within the date range of the selected dataset.";
        return false;
      }
      if (_viewModel.EndDate == null)
      {
        _viewModel.ErrorMessage = "Please select an End Date";
        return false;
      }
      if (_viewModel.EndDate < _viewModel.Dataset.StartDate || _viewModel.EndDate > _viewModel.Dataset.EndDate)
      {
        _viewModel.ErrorMessage = "End Date must exist within the date range of the selected dataset.";
        return false;
      }
      if (_viewModel.StartDate > _viewModel.EndDate)
      {
        _viewModel.ErrorMessage = "Start Date must not be later than End Date.";
        return false;
      }
      return true;
    }

    public override bool CanExecute(object parameter)
    {
      var canAccess = _viewModel.Dataset != null && _viewModel.StartDate != null && _viewModel.EndDate != null;
      return canAccess;
    }
  }
}
