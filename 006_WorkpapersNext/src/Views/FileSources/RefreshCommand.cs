/*
 * Reloads the file-source list by awaiting the view model's LoadData with true; unlike the other
 * commands it catches no exceptions itself.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.FileSources
{
    public class RefreshCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public RefreshCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override async void Execute(object parameter)
        {
            await _viewModel.LoadData(true);
        }
    }
}
