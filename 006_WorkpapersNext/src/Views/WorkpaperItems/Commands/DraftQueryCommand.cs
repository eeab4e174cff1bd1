/*
 * Formats the selected workpaper items as bold titles with regular description lines, separated by
 * blank lines. It copies the result to the clipboard and tells the user to paste it into an email
 * or document. Errors are logged and replaced by a generic error box rather than passed to Show.
 */
using Serilog;
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class DraftQueryCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public DraftQueryCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override async void Execute(object parameter)
  {
    if (!await AppState.Login())
      return;

    try
    {
      var textBuilder = new TextBuilder();
      // Execute repeats the CanExecute test, so a direct call with nothing selected shows a
      // message and stops instead of copying empty text.
      if (_viewModel.SelectedItems().IsEmpty())
      {
        System.Windows.MessageBox.Show("Sorry, you must select some items to draft a query letter.");
        return;
      }
      
      foreach (var item in _viewModel.SelectedItems())
      {
        textBuilder.AddBoldLine(item.Title);
        textBuilder.AddRegularLine(item.Description);
        textBuilder.AddBlankLine();
      }

      textBuilder.CopyToClipboard();

      System.Windows.MessageBox.Show("The selected items have been prepared into a draft query request and copied to the clipboard. Paste (Ctrl-V) this in to an email or word document of your choosing.", "Copied");
    }
    catch (Exception e)
    {
      Log.Error(e, "Error in DraftQueryCommand.Execute");
      System.Windows.MessageBox.Show("Sorry, an error occurred trying to create the data.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
    }
  }

  public override bool CanExecute(object parameter)
  {
    return !_viewModel.SelectedItems().IsEmpty();
  }
}
