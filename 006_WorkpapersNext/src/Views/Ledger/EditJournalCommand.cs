/*
 * Opens the journal behind one ledger row in the browser. The row arrives as the command
 * parameter, so one command instance serves every row.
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
    public class EditJournalCommand : CommandBase
    {
        #region Constructors

        private readonly LedgerViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"><see cref="LedgerViewModel"/></param>
        public EditJournalCommand(LedgerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Methods

        public override async void Execute(object parameter)
        {
            // A parameter of any other type, or null, makes Execute do nothing.
            var row = parameter as LedgerRow;

            if (row == null)
                return;

            var url = row.JournalUrl;

            Utils.OpenInBrowser(url);
        }

        public override bool CanExecute(object parameter)
        {
            // Disabled for anything that isn't a LedgerRow and for rows whose JournalUrl is null
            // or empty.
            var row = parameter as LedgerRow;
            return row != null && !string.IsNullOrEmpty(row.JournalUrl);
        }

        #endregion
    }
}
