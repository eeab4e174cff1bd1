/*
 * Opens the ledger view model's add-journal address in the browser, and is enabled only while the
 * view model reports that such an address exists.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Ledger
{
    public class AddJournalCommand : CommandBase
    {
        #region Constructors

        private readonly LedgerViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"><see cref="LedgerViewModel"/></param>
        public AddJournalCommand(LedgerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Methods

        public override async void Execute(object parameter)
        {
            // The address is not checked here. CanExecute is what keeps the command disabled when
            // HasAddJournalUrl is false.
            Utils.OpenInBrowser(_viewModel.AddJournalUrl);
        }

        public override bool CanExecute(object parameter)
        {
            return _viewModel.HasAddJournalUrl;
        }

        #endregion
    }
}
