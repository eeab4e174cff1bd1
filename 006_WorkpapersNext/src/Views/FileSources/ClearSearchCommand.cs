/*
 * Resets the file-source search by setting the view model's SearchString to null; any exception
 * from that assignment is logged and its best message shown through ErrorMessage.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.Views.Base;
using Serilog;

namespace Workpapers.Next.Views.FileSources
{
    public class ClearSearchCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public ClearSearchCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            try
            {
                _viewModel.SearchString = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ExtensionUtils.GetBestMessage(ex));
                // The same message goes to the log and to the view model, so the user sees what
                // was recorded.
                _viewModel.ErrorMessage = ExtensionUtils.GetBestMessage(ex);
            }
        }
    }
}
