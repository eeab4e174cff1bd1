/*
 * Closes the ledger window and leaves DialogResult unset, so no result is handed back to the
 * caller.
 */
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Ledger
{
    public class OkCommand : CommandBase
    {
        #region Constructors

        private readonly LedgerViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"><see cref="LedgerViewModel"/></param>
        public OkCommand(LedgerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Methods

        public override void Execute(object parameter)
        {
            _viewModel.Window.Close();
        }

        #endregion
    }
}
