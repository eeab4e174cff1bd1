using System;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItem
{
    /// <summary>
    /// Dialog command that saves the single item being edited, refreshes the per-sheet item counts
    /// in the workbook, then closes the dialog with a positive result.
    /// </summary>
    public class OkCommand : CommandBase
    {
        private readonly WorkpaperItemViewModel _viewModel;
        private readonly WorkpaperItemService _service;

        public OkCommand(WorkpaperItemViewModel viewModel)
        {
            _viewModel = viewModel;
            _service = new WorkpaperItemService();
        }

        /// <summary>
        /// async void, so every exception must be caught here; anything escaping would not reach
        /// the caller.
        /// </summary>
        public override async void Execute(object parameter)
        {
            try
            {
                var success = await _viewModel.Save();
                // A failed save leaves the dialog open so the user can correct the input.
                if (success)
                {
                    var itemCounts = await _service.GetItemCountBySheet(_viewModel.WorkpaperId);

                    // Counts are fetched after the save so they include the item just stored.
                    WorkpaperItemService.UpdateItemCountList(AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook, itemCounts);

                    // DialogResult is set before Close so the opener sees true only when the save
                    // and count refresh both succeeded.
                    _viewModel.Window.DialogResult = true;
                    _viewModel.Window.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors show inside the dialog rather than in a message box, and the window stays
                // open.
                _viewModel.ErrorMessage = ex.GetBestMessage();
            }
        }

        /// <summary>
        /// Always enabled; validation is left to Save.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }

    /// <summary>
    /// Closes the dialog with a false result and never saves.
    /// </summary>
    public class CancelCommand : CommandBase
    {
        private readonly WorkpaperItemViewModel _viewModel;

        public CancelCommand(WorkpaperItemViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            _viewModel.Window.DialogResult = false;
            _viewModel.Window.Close();
        }
    }

    /// <summary>
    /// Posts the comment typed in NewMessage against the current item, saving a new item first so
    /// the comment has an id to attach to.
    /// </summary>
    public class PostMessageCommand : CommandBase
    {
        private readonly WorkpaperItemViewModel _viewModel;
        private readonly ApiService _apiService;

        public PostMessageCommand(WorkpaperItemViewModel viewModel)
        {
            _viewModel = viewModel;
            _apiService = new ApiService();
        }

        public override async void Execute(object parameter)
        {
            // The text is captured before NewMessage is cleared so it can be put back if posting
            // fails.
            string message = _viewModel.NewMessage;
            _viewModel.IsLoading = true;

            try
            {
                // Empty input returns through the finally block, so IsLoading is still reset.
                if (string.IsNullOrEmpty(_viewModel.NewMessage)) return;
                // The input box is cleared before the post so the same text is not sent twice
                // while the call is in progress.
                _viewModel.NewMessage = null;

                // An empty Guid marks an item that has never been saved.
                if (_viewModel.Id == Guid.Empty)
                {
                    if (await _viewModel.Save())
                    {
                        await new WorkpaperItemService().PostMessage(_viewModel.Id, message);
                        await _viewModel.LoadData();
                    }
                    else
                    {
                        // Save failed, so the text is restored rather than lost.
                        _viewModel.NewMessage = message;
                    }
                }
                else
                {
                    await new WorkpaperItemService().PostMessage(_viewModel.Id, message);
                    await _viewModel.LoadData();
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage = ex.GetBestMessage();
                // The typed text is restored so the user can retry.
                _viewModel.NewMessage = message;
            }
            finally
            {
                _viewModel.IsLoading = false;
            }
        }
    }
}
