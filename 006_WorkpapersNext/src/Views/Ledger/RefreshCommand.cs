/*
 * Reloads the ledger rows by awaiting the view model's LoadLedgers each time the command is
 * executed.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Ledger
{
    public class RefreshCommand : CommandBase
    {
        #region Constructors

        private readonly LedgerViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"><see cref="LedgerViewModel"/></param>
        public RefreshCommand(LedgerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Because Execute is async void, control returns to WPF as soon as the load starts, and
        /// the load then completes on its own.
        /// </summary>
        public override async void Execute(object parameter)
        {
            await _viewModel.LoadLedgers();
        }

        #endregion
    }
}
