/*
 * Hides the main pane's panel when run; a failure is logged and surfaced through the view model's
 * ErrorMessage rather than thrown to the caller.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.Views.Base;
using Serilog;

namespace Workpapers.Next.Views.FileSources
{
    public class CloseCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public CloseCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // The view model plays no part in closing; it is held only so errors can be
                // reported to it.
                Utils.GetMainPane().HidePanel();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ExtensionUtils.GetBestMessage(ex));
                _viewModel.ErrorMessage = ExtensionUtils.GetBestMessage(ex);
            }
        }
    }
}
