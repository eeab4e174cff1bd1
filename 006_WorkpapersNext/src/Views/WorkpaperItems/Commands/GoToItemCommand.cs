/*
 * Moves Excel to the sheet a workpaper item points at, and to its named range where one resolves,
 * then closes the items window. Sheets are looked up by the item's SheetId and released through
 * ComHelper after use. CanExecute checks the id on the item's SheetName, while Execute looks the
 * sheet up by SheetId.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class GoToItemCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;

  public GoToItemCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override void Execute(object parameter)
  {
    try
    {
      if (parameter is not WorkpaperItemExpanded item)
        return;

      // With no range recorded, the sheet is only activated. A sheet id with no matching sheet
      // ends the command without closing the window.
      if (string.IsNullOrEmpty(item.Range))
      {
        // navigate to the sheet without specific location detail
        var sheet = SheetUtils.GetSheetFromId(_viewModel.Workbook, item.SheetId);
        if (sheet == null)
          return;
        try
        {
          sheet.Activate();
        }
        finally
        {
          ComHelper.ReleaseCom(ref sheet);
        }
      }
      else
      {
        // navigate to the relevant range
        var sheet = SheetUtils.GetSheetFromId(_viewModel.Workbook, item.SheetId);

        // When the range lookup gives null, the sheet is activated instead of moving to a cell,
        // and the window still closes.
        var range = sheet.GetNamedRangeR1C1(item.Range);
        
        try
        {
          if (range != null)
            AddinModule.CurrentInstance.ExcelApp.Goto(range);
          else
            sheet.Activate();
        }
        finally
        {
          ComHelper.ReleaseCom(ref sheet);
        }
      }

      _viewModel.Window.Close();
    }
    catch (Exception ex)
    {
      Log.Error(ex, "Error in GoToItemCommand.Execute");
      MessageBox.Show("Sorry, an error occurred trying to navigate to the relevant cell.");
    }
  }

  public override bool CanExecute(object parameter)
  {
    return parameter is WorkpaperItemExpanded item && !string.IsNullOrEmpty(item.SheetName?.Id);
  }
}
