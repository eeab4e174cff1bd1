using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Melrivex.Refresh.Commands
{
  /// <summary>
  /// Used as a default cancel command.
  /// </summary>
    public class CancelCommand : CommandBase
    {
    private readonly MelrivexRefreshViewModel _viewModel;

    /// <summary>
    /// CancelCommand: Used as a command for when the user presses the cancel button.
    /// </summary>
    public CancelCommand(MelrivexRefreshViewModel viewModel)
    {
      _viewModel = viewModel;
    }

    /// <summary>
    /// Execute the cancel command to return an empty DialogResult from the add-in.
    /// </summary>
    public override void Execute(object parameter)
    {
      // A false DialogResult tells the caller the refresh was cancelled, so nothing is loaded.
      _viewModel.Window.DialogResult = false;
      _viewModel.Window.Close();
    }
  }
}
