/*
 * Sets one status on all selected workpaper items in a single bulk call, after login, then reloads
 * the items. The status comes from the command parameter's text, parsed into WorkpaperItemStatus.
 */
using Serilog;
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class SetStatusCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;
  private readonly ApiService _apiService;

  public SetStatusCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
    _apiService = new ApiService();
  }

  public override async void Execute(object parameter)
  {
    if (!await AppState.Login())
      return;

    try
    {
      // Case is ignored when the parameter's text is matched. Text that fails to parse throws, and
      // the catch below appends its message to the error box.
      if (!Enum.TryParse<WorkpaperItemStatus>(parameter.ToString(), true, out var newStatus))
        throw new ArgumentException($"Cannot parse {parameter} as a valid status");
      
      await new WorkpaperItemService().BulkUpdateStatus(_viewModel.SelectedItems(), newStatus);

      await _viewModel.LoadData();
    }
    catch (Exception ex)
    {
      Log.Error(ex, "Error in SetStatusCommand.Execute");
      MessageBox.Show("Sorry, an error occurred trying to set the status. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
    }
  }

  public override bool CanExecute(object parameter)
  {
    return !_viewModel.SelectedItems().IsEmpty();
  }
}
