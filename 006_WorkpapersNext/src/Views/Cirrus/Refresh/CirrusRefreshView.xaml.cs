/*
 * Code-behind for the refresh dialog. It binds a CirrusRefreshViewModel and exposes the user's
 * connection choice as IsFullRefresh.
 */
using System.Windows;
using Workpapers.Next.DTOs.Cirrus.SourceData;

namespace Workpapers.Next.Views.Cirrus.Refresh
{
    /// <summary>
    /// Interaction logic for CirrusRefreshView.xaml
    /// </summary>
    public partial class CirrusRefreshView
    {
        private CirrusRefreshViewModel _viewModel;
        /// <summary>
        /// True when any connection other than Active Ledger is selected. The initial selection is
        /// Active Ledger, so this starts false.
        /// </summary>
        public bool IsFullRefresh => _viewModel.Connection.ApiType != CirrusApiType.ActiveLedger;

        public CirrusRefreshView(CirrusApiType apiType)
        {
            _viewModel = new CirrusRefreshViewModel(this, apiType);
            DataContext = _viewModel;

            InitializeComponent();
        }
    }
}
