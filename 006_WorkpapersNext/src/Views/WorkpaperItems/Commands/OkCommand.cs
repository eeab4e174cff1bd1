/*
 * Closes the items window after refreshing the per-sheet item counts in the active Excel workbook.
 * The counts are fetched from the item service for the view model's workbook id. Without a saved
 * id the counts are skipped and the window just closes. The workbook COM reference is released in
 * the finally block on both paths.
 */
using Microsoft.Office.Interop.Excel;
using System;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class OkCommand : CommandBase
{
  private readonly WorkpaperItemsViewModel _viewModel;
  private readonly WorkpaperItemService _itemService;

  public OkCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
    _itemService = new WorkpaperItemService();
  }

  public override async void Execute(object parameter)
  {
    Workbook? activeWorkbook = null;
    
    try
    {
      if (_viewModel.WorkbookId.HasValue)
      {
        var itemCounts = await _itemService.GetItemCountBySheet(_viewModel.WorkbookId.Value);

        activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
        WorkpaperItemService.UpdateItemCountList(activeWorkbook, itemCounts);
      }

      _viewModel.Window.Close();
    }
    catch (Exception ex)
    {
      ex.Show();
    }
    finally
    {
      ComHelper.ReleaseCom(ref activeWorkbook);
    }
  }
}
