/*
 * Runs the edit flow for one workpaper item in the view model's workbook and reloads the items
 * afterwards. Unlike the add and delete commands, it does not ask for login first.
 */
using Serilog;
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class EditItemCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public EditItemCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override async void Execute(object parameter)
  {
    try
    {
      // A parameter of another type makes the cast throw, which the catch below logs and reports.
      await UserActions.EditWorkpaperItem((WorkpaperItemExpanded)parameter, _viewModel.Workbook);
      await _viewModel.LoadData();
    }
    catch (Exception ex)
    {
      Log.Error(ex, "Error in workpaper items commands while executing");
      MessageBox.Show("Sorry, an error occurred trying to edit the workpaper item.");
    }
  }

  public override bool CanExecute(object parameter)
  {
    return parameter is WorkpaperItemExpanded;
  }
}
