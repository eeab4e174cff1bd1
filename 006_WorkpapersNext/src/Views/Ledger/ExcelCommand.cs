/*
 * Copies the ledger view model's rows to the clipboard as tab-separated text with a header row, so
 * they paste into Excel as columns. When the view is grouped by account, an Account column comes
 * first in the header and in each row. Success and failure are both reported in a message box.
 */
using System;
using System.Windows;
using Serilog;
using Workpapers.Next.Views.Base;
using System.Text;
using System.Windows.Forms;

namespace Workpapers.Next.Views.Ledger
{
    /// <summary>
    /// Buttons action in toolbar
    /// </summary>
    public class ExcelCommand : CommandBase
    {
        #region Constructors

        private readonly LedgerViewModel _viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"><see cref="LedgerViewModel"/></param>
        public ExcelCommand(LedgerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs when the Toolbar button is clicked, copies the ledger rows
        /// to the clipboard as tab separated text.
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            try
            {
                var dataToCopy = new StringBuilder();

                // The header and each row use the same GroupByAccount test, so the number of
                // columns in the header matches the rows.
                if (_viewModel.GroupByAccount)
                    dataToCopy.Append("Account\tDate\tDescription\tDebit\tCredit\r\n");
                else
                    dataToCopy.Append("Date\tDescription\tDebit\tCredit\r\n");

                foreach (var ledger in _viewModel.Ledgers)
                {
                    // Dates are written in day, month, year order with a four-digit year.
                    if (_viewModel.GroupByAccount)
                        dataToCopy.Append($"{ledger.Account}\t{ledger.Date.ToString("dd/MM/yyyy")}\t{ledger.Description}\t{ledger.Debit.ToString()}\t{ledger.Credit.ToString()}\r\n");
                    else
                        dataToCopy.Append($"{ledger.Date.ToString("dd/MM/yyyy")}\t{ledger.Description}\t{ledger.Debit.ToString()}\t{ledger.Credit.ToString()}\r\n");
                }

                // Tabs separate the cells and CR LF ends each line, which is what lets a paste
                // split into rows and columns.
                System.Windows.Forms.Clipboard.SetDataObject(dataToCopy.ToString());

                System.Windows.MessageBox.Show("Ledgers have been copied to the clipboard", "Success");
            }
            catch (Exception ex)
            {
                // Any failure while building the text or setting the clipboard is logged and shown
                // to the user rather than thrown.
                Log.Error(ex, "Failed to copy data");
                System.Windows.MessageBox.Show("Failed to copy data, " + ex.Message, "Failure");
            }
        }

        #endregion
    }
}
