/*
 * OK and Cancel commands for the user picker, each writing its outcome back to the dialog window
 * held by the view model and then closing it.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Users
{
    public class OkCommand : CommandBase
    {
        private readonly UserSelectViewModel _viewModel;
        
        public OkCommand(UserSelectViewModel viewModel)
        {
            _viewModel = viewModel;
        }
        
        public override void Execute(object parameter)
        {
            // The chosen user is copied onto the window before DialogResult is set, so the caller
            // can read it after the dialog returns.
            _viewModel.Window.SelectedUser = _viewModel.SelectedUser;
            _viewModel.Window.DialogResult = true;
            _viewModel.Window.Close();
        }

        /// <summary>
        /// OK stays disabled until a user is selected.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return _viewModel.SelectedUser != null;
        }
    }

    public class CancelCommand : CommandBase
    {
        private readonly UserSelectViewModel _viewModel;
        
        public CancelCommand(UserSelectViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            // Cancel clears SelectedUser so the caller sees null together with a false
            // DialogResult.
            _viewModel.Window.SelectedUser = null;
            _viewModel.Window.DialogResult = false;
            _viewModel.Window.Close();
        }
    }
}
