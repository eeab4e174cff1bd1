/*
 * Closes the refresh dialog with a true result, after which the caller can read the chosen
 * connection through the view's IsFullRefresh.
 */
using System.Windows;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Cirrus.Refresh.Commands
{
    public class OkCommand: CommandBase
    {
        private readonly CirrusRefreshViewModel _viewModel;

        public OkCommand(CirrusRefreshViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override async void Execute(object parameter)
        {
            _viewModel.Window.DialogResult = true;
            _viewModel.Window.Close();
        }
        
        /// <summary>
        /// Always enabled, because a connection is selected from the start.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
