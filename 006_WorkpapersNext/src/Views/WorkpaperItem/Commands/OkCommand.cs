/*
 * Handles the dialog's OK button: saves the view model and, when that succeeds, refreshes the
 * per-sheet item counts in Excel and closes the window with a true DialogResult. A failed save
 * leaves the window open, and exceptions are caught here, since the method is async void, and
 * shown through ErrorMessage.
 */
using System;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItem.Commands;

public class OkCommand(WorkpaperItemViewModel viewModel) : CommandBase
{
    private readonly WorkpaperItemViewModel _viewModel = viewModel;
    private readonly WorkpaperItemService _service = new ();

    public override async void Execute(object parameter)
    {
        try
        {
            if (await _viewModel.Save())
            {
                if (_viewModel.WorkpaperId != null)
                {
                    var counts = await _service.GetItemCountBySheet(_viewModel.WorkpaperId.Value);
                    // Counts go to Excel's active workbook rather than the view model's Workbook,
                    // and that COM reference is released even if the update throws.
                    var activeWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                    try
                    {
                        WorkpaperItemService.UpdateItemCountList(activeWorkbook, counts);
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref activeWorkbook);
                    }
                }
                _viewModel.Window.DialogResult = true;
                _viewModel.Window.Close();
            }
        }
        catch (Exception e)
        {
            _viewModel.ErrorMessage = e.GetBestMessage();
        }
    }

    public override bool CanExecute(object parameter)
    {
        return true;
    }
}
