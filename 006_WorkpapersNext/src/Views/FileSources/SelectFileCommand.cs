/*
 * Lets a connection whose service picks its own file choose one, then loads that file's years,
 * newest first, into the view model. Setting Years also selects the year containing the current
 * end date and may move the period dates. Failures, including the view model throwing when no year
 * matches, are logged and shown as the error message.
 */
using Serilog;
using System;
using System.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.FileSources
{
    public class SelectFileCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public SelectFileCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            _viewModel.ErrorMessage = null;

            try
            {
                _viewModel.SelectedAccountingFile = _viewModel.ConnectionService.GetAccountingFile();

                if (_viewModel.SelectedAccountingFile != null)
                    _viewModel.Years = _viewModel.ConnectionService.GetYears(_viewModel.SelectedAccountingFile.FileId)
                        .OrderByDescending(y => y.EndDate);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.GetBestMessage());
                _viewModel.ErrorMessage = ex.GetBestMessage();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled only once a connection exists and that service selects its own file.
            return _viewModel.ConnectionService != null && _viewModel.ConnectionService.SelectsOwnFile;
        }
    }
}
