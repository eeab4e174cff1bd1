using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Melrivex.Refresh.Commands
{
  /// <summary>
  /// Used to execute a refresh on download & retrieve selected tb/ledger from Melrivex.
  /// </summary>
  public class OkCommand : CommandBase
  {
    private readonly MelrivexRefreshViewModel _viewModel;

    /// <summary>
    /// OkCommand: Used as a command for when the user presses the ok Melrivex refresh button.
    /// </summary>
    public OkCommand(MelrivexRefreshViewModel viewModel)
    {
      _viewModel = viewModel;
    }

    /// <summary>
    /// Execute the ok command to return a positive DialogResult from the add-in.
    /// </summary>
    public override async void Execute(object parameter)
    {
      // A true DialogResult tells the caller to refresh with the selected connection, which it
      // reads through IsFullRefresh.
      _viewModel.Window.DialogResult = true;
      _viewModel.Window.Close();
    }

    /// <summary>
    /// Always enabled because a connection is always selected from the start.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
      return true;
    }
  }
}
