/*
 * Code-behind for the ledger window. It creates a LedgerViewModel for one account, optionally for
 * comparatives, binds it and asks it to initialise once the window has loaded.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Services;

namespace Workpapers.Next.Views.Ledger
{
    /// <summary>
    /// Interaction logic for LedgerView.xaml
    /// </summary>
    public partial class LedgerView
    {
        private readonly LedgerViewModel _viewModel;

        public LedgerView(string accountId, bool forComparatives)
        {
            _viewModel = new LedgerViewModel(this, accountId, forComparatives);
            DataContext = _viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// When the window is loaded
        /// </summary>
        private async void WorkpaperItemsView_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.Initialise();
        }
    }
}
