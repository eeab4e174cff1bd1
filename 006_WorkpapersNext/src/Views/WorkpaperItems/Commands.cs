using Mindscape.Raygun4Net;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Workpapers.Next.Common;

namespace Workpapers.Next.Views.WorkpaperItems
{
    /// <summary>
    /// Closes the item list after pushing fresh per-sheet item counts into the active workbook.
    /// </summary>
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
            try
            {
                // If fetching counts throws, the window stays open and the error is shown.
                var itemCounts = await _itemService.GetItemCountBySheet(_viewModel.WorkbookId);

                WorkpaperItemService.UpdateItemCountList(AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook, itemCounts);
                _viewModel.Window.Close();
            }
            catch (Exception ex)
            {
                ex.Show();
            }
        }
    }

    public class AddItemCommand : CommandBase
    {
        private readonly WorkpaperItemsViewModel _viewModel;

        public AddItemCommand(WorkpaperItemsViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Requires login before creating an item, then reloads the list so the new item appears.
        /// </summary>
        public override async void Execute(object parameter)
        {
            if (!AppState.Login(false, true))
            {
                MessageBox.Show("Please login prior to performing this action.");
                return;
            }

            try
            {
                // With no worksheet object, the item is created from the workbook and sheet id
                // instead.
                if (_viewModel.Worksheet == null)
                {
                    await UserActions.CreateWorkpaperItem(_viewModel.Workbook, _viewModel.SheetId);
                }
                else
                {
                    await UserActions.CreateWorkpaperItem(_viewModel.Worksheet);
                }

                await _viewModel.LoadData();
            }
            catch (Exception ex)
            {
                ex.Show();
            }
        }
    }

    public class EditItemCommand : CommandBase
    {
        private readonly WorkpaperItemsViewModel _viewModel;
        private readonly ApiService _apiService;

        public EditItemCommand(WorkpaperItemsViewModel viewModel)
        {
            _viewModel = viewModel;
            _apiService = new ApiService();
        }

        public override async void Execute(object parameter)
        {
            try
            {
                // A direct cast, so a parameter that is not a WorkpaperItemExpanded throws and
                // lands in the catch; CanExecute normally prevents this.
                var item = (WorkpaperItemExpanded) parameter;

                UserActions.EditWorkpaperItem(item, _viewModel.Workbook);
                await _viewModel.LoadData();
            }
            catch (Exception ex)
            {
                AppState.RaygunClient.Send(ex);
                MessageBox.Show("Sorry, an error occurred trying to edit the workpaper item.");
            }
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is WorkpaperItemExpanded;
        }
    }

    public class DeleteItemCommand : CommandBase
    {
        private readonly WorkpaperItemsViewModel _viewModel;

        public DeleteItemCommand(WorkpaperItemsViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override async void Execute(object parameter)
        {
            if (!AppState.Login(false, true))
            {
                MessageBox.Show("Please login prior to performing this action.");
                return;
            }

            try
            {
                // Silently ignores a parameter of the wrong type.
                var item = parameter as WorkpaperItemExpanded;
                if (item == null) return;

                await new WorkpaperItemService().DeleteItem(item.Id);
                await _viewModel.LoadData();
            }
            catch (Exception ex)
            {
                ex.Show();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is WorkpaperItemExpanded;
        }
    }

    public class GoToItemCommand : CommandBase
    {
        private readonly WorkpaperItemsViewModel _viewModel;

        public GoToItemCommand(WorkpaperItemsViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Activates the item's sheet, or selects its named range when one is recorded.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                var item = parameter as WorkpaperItemExpanded;
                if (item == null) return;

                // The list window close is queued on its dispatcher so navigation continues at once
                // without waiting for it.
                _viewModel.Window.Dispatcher.BeginInvoke(new Action(() => { _viewModel.Window.Close(); }));

                // No range recorded, so only the sheet can be shown.
                if (string.IsNullOrEmpty(item.Range))
                {
                    var sheet = _viewModel.Workbook.GetSheetFromId(item.SheetId);
                    if (sheet == null) return;

                    try
                    {
                        sheet.Activate();
                    }
                    finally
                    {
                        // The COM reference is released in finally so the sheet object is not held
                        // after activation, even if Activate throws.
                        Marshal.ReleaseComObject(sheet);
                    }
                }
                else
                {
                    var sheet = _viewModel.Workbook.GetSheetFromId(item.SheetId);
                    // When the named range cannot be resolved, the code falls back to activating
                    // the sheet.
                    var range = sheet.GetNamedRangeR1C1(item.Range);

                    try
                    {
                        if (range != null) AddinModule.CurrentInstance.ExcelApp.Goto(range);
                        else sheet.Activate();
                    }
                    finally
                    {
                        if (sheet != null) Marshal.ReleaseComObject(sheet);
                    }
                }
            }
            catch (Exception ex)
            {
                AppState.RaygunClient.Send(ex);
                MessageBox.Show("Sorry, an error occurred trying to navigate to the relevant cell.");
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Only items that carry a sheet id can be navigated to.
            var item = parameter as WorkpaperItemExpanded;
            if (item == null) return false;

            return !string.IsNullOrEmpty(item.SheetName?.Id) ;
        }
    }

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
            if (!AppState.Login(false, true))
            {
                MessageBox.Show("Please login prior to performing this action.");
                return;
            }

            try
            {
                WorkpaperItemStatus status;
                // Parse ignores case, so a parameter such as a lower-case status name still
                // matches.
                if (Enum.TryParse(parameter.ToString(), true, out status))
                {
                    await new WorkpaperItemService().BulkUpdateStatus(_viewModel.SelectedItems(), status);
                    await _viewModel.LoadData();
                }
                else
                {
                    // Thrown so the catch below reports an unrecognised status to Raygun and the
                    // user.
                    throw new ArgumentException($"Cannot parse {parameter} as a valid status");
                }
            }
            catch (Exception ex)
            {
                AppState.RaygunClient.Send(ex);
                MessageBox.Show("Sorry, an error occurred trying to set the status. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !_viewModel.SelectedItems().IsEmpty();
        }
    }

    /// <summary>
    /// Builds a draft query letter from the selected items and places it on the clipboard.
    /// </summary>
    public class DraftQueryCommand : CommandBase
    {
        private readonly WorkpaperItemsViewModel _viewModel;

        public DraftQueryCommand(WorkpaperItemsViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            if (!AppState.Login(false, true))
            {
                MessageBox.Show("Please login prior to performing this action.");
                return;
            }

            try
            {
                var text = new TextBuilder();
                // Checked again in Execute because the selection can change after CanExecute was
                // last evaluated.
                if (_viewModel.SelectedItems().IsEmpty())
                {
                    MessageBox.Show("Sorry, you must select some items to draft a query letter.");
                    return;
                }

                // Each item gives a bold title line, its description, then a blank line as a
                // separator.
                foreach (var item in _viewModel.SelectedItems())
                {
                    text.AddBoldLine(item.Title);
                    text.AddRegularLine(item.Description);
                    text.AddBlankLine();
                }

                text.CopyToClipboard();
                MessageBox.Show("The selected items have been prepared into a draft query request and copied to the clipboard. Paste (Ctrl-V) this in to an email or word document of your choosing.", "Copied");
            }
            catch (Exception ex)
            {
                AppState.RaygunClient.Send(ex);
                MessageBox.Show("Sorry, an error occurred trying to create the data.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !_viewModel.SelectedItems().IsEmpty();
        }
    }
}
