/*
 * Closes the refresh dialog with a false result, so a caller that opened it with ShowDialog sees
 * it as cancelled.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Cirrus.Refresh.Commands
{
    public class CancelCommand: CommandBase
    {
        private readonly CirrusRefreshViewModel _viewModel;

        public CancelCommand(CirrusRefreshViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            _viewModel.Window.DialogResult = false;
            _viewModel.Window.Close();
        }
    }
}
