/*
 * Closes the item window with a false DialogResult, so the dialog ends as cancelled without
 * saving.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItem.Commands;

public class CancelCommand(WorkpaperItemViewModel viewModel) : CommandBase
{
    private readonly WorkpaperItemViewModel _viewModel = viewModel;

    public override void Execute(object parameter)
    {
        _viewModel.Window.DialogResult = false;
        _viewModel.Window.Close();
    }
}
