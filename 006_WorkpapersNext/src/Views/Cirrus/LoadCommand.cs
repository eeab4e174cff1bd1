/*
 * Command behind the dataset dialog's load action. It validates the chosen dataset and period,
 * copies them into the shared ConnectionSelectionDetails and closes the window with a true dialog
 * result. Validation problems are reported one at a time through the view model's ErrorMessage,
 * and the dialog stays open until they are resolved.
 */
using Serilog;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Views.Cirrus
{
    public class LoadCommand: CommandBase
    {
        private readonly CirrusDataViewModel _viewModel;

        public LoadCommand(CirrusDataViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Stores the selected datasets and period in the selection details and closes the dialog.
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            if (!Validate())
            {
                return;
            }

            var details = _viewModel.SelectionDetails;
            // Reading Value here is sound because Validate has already rejected missing dates.
            details.StartDate = _viewModel.StartDate.Value;
            details.EndDate = _viewModel.EndDate.Value;
            details.ShowComparatives = _viewModel.CompareDataset != null;
            // Variance is kept only when a comparative dataset is chosen, whatever ShowVariance
            // says.
            details.ShowVariance = details.ShowComparatives && _viewModel.ShowVariance;
            details.CirrusDatasetId = _viewModel.Dataset.Id;
            details.CirrusComparativeDatasetId = _viewModel.CompareDataset?.Id;

            try
            {
                // WPF throws when DialogResult is set on a window not shown with ShowDialog, and
                // such a failure is logged and shown in ErrorMessage.
                _viewModel.Window.DialogResult = true;
                _viewModel.Window.Close();
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error closing window.");
                _viewModel.ErrorMessage = "Error closing window";
            }
        }

        private bool Validate()
        {
            // Clearing first means a passing check leaves no stale message behind.
            _viewModel.ErrorMessage = null;

            if (_viewModel.Dataset == null)
            {
                _viewModel.ErrorMessage = "Please select a dataset";
                return false;
            }

            if (!_viewModel.StartDate.HasValue)
            {
                _viewModel.ErrorMessage = "Please select a Start Date";
                return false;
            }

            // Both bounds are inclusive, so a start date equal to the dataset's first or last day
            // passes.
            if (_viewModel.StartDate < _viewModel.Dataset.StartDate || _viewModel.StartDate > _viewModel.Dataset.EndDate)
            {
                _viewModel.ErrorMessage = "Start Date must exist within the date range of the selected dataset.";
                return false;
            }

            if (!_viewModel.EndDate.HasValue)
            {
                _viewModel.ErrorMessage = "Please select an End Date";
                return false;
            }

            if (_viewModel.EndDate < _viewModel.Dataset.StartDate || _viewModel.EndDate > _viewModel.Dataset.EndDate)
            {
                _viewModel.ErrorMessage = "End Date must exist within the date range of the selected dataset.";
                return false;
            }

            // Checked last, so range errors are reported before an order error. Equal start and
            // end dates are allowed.
            if (_viewModel.StartDate > _viewModel.EndDate)
            {
                _viewModel.ErrorMessage = "Start Date must not be later than End Date.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Whether the command is able to run.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            // Checks only that the values are present. Range and order are left to Validate, which
            // reports them when Execute runs.
            return _viewModel.Dataset != null && _viewModel.StartDate.HasValue && _viewModel.EndDate.HasValue;
        }
    }
}
