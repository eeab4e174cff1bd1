/*
 * Creates a workpaper item after login succeeds, then reloads the view model's data so the new
 * item appears. It targets the view model's worksheet when one is set, and otherwise the workbook
 * plus sheet id. Any failure is shown through Show.
 */
using Serilog;
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class AddItemCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public AddItemCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override async void Execute(object parameter)
  {
    if (!await AppState.Login())
      return;

    try
    {
      if (_viewModel.Worksheet == null)
        await UserActions.CreateWorkpaperItem(_viewModel.Workbook, _viewModel.SheetId);
      else
        await UserActions.CreateWorkpaperItem(_viewModel.Worksheet);

      await _viewModel.LoadData();
    }
    catch (Exception ex)
    {
      ex.Show();
    }
  }
}
