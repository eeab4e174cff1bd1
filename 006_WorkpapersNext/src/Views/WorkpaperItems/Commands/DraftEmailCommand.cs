/*
 * Builds a text body from the selected workpaper items and drafts an email titled Queries to the
 * address read from the workbook. Each item becomes a bold title, a regular description line and a
 * blank line. The command runs only after login and only when items are selected. Errors are
 * logged and then shown.
 */
using System;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class DraftEmailCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public DraftEmailCommand(WorkpaperItemsViewModel viewModel)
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
      if (_viewModel.SelectedItems().IsEmpty())
      {
        System.Windows.MessageBox.Show("Sorry, you must select some items to draft a query letter.");
        return;
      }
      else
      {
        foreach (var item in _viewModel.SelectedItems())
        {
          textBuilder.AddBoldLine(item.Title);
          textBuilder.AddRegularLine(item.Description);
          textBuilder.AddBlankLine();
        }
      }
      
      // The recipient is read from the workbook's Cl_Email range each time the command runs.
      var recipient = _viewModel.Workbook.GetRangeValue("Cl_Email");
      var utils = new EmailUtils();
      utils.DraftEmail(recipient, "Queries", textBuilder);
    }
    catch (Exception e)
    {
      Log.Error(e, "Error in DraftEmailCommand.Execute");
      e.Show();
    }
  }

  public override bool CanExecute(object parameter)
  {
    return !_viewModel.SelectedItems().IsEmpty();
  }
}
