/*
 * Deletes the workpaper item passed as the command parameter through the item service, after
 * login, then reloads the view model's items. The command can only execute when the parameter is a
 * WorkpaperItemExpanded.
 */
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class DeleteItemCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public DeleteItemCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override async void Execute(object? parameter)
  {
    if (!await AppState.Login())
      return;

    try
    {
      // A parameter of any other type ends the command without a message.
      if (parameter is not WorkpaperItemExpanded item)
        return;

      await new WorkpaperItemService().DeleteItem(item.Id);
      await _viewModel.LoadData();
    }
    catch (Exception ex)
    {
      ex.Show();
    }
  }

  public override bool CanExecute(object? parameter)
  {
    return parameter is WorkpaperItemExpanded;
  }
}
