/*
 * Hosts the Melrivex refresh choice. IsFullRefresh reads the view model's current Connection and
 * is true for any API type other than Transactions, which is the connection selected at the start.
 */
using System.Windows;
using Workpapers.Next.DTOs.MelrivexCirrus;

namespace Workpapers.Next.Views.Melrivex.Refresh
{
  /// <summary>
  /// Code-behind for MelrivexRefreshView.xaml
  /// </summary>
  public partial class MelrivexRefreshView : Window
  {
    public bool IsFullRefresh => _viewModel.Connection.ApiType != CirrusApiType.Transactions;

    private MelrivexRefreshViewModel _viewModel;

    public MelrivexRefreshView(CirrusApiType apiType)
    {
      _viewModel = new MelrivexRefreshViewModel(this, apiType);
      DataContext = _viewModel;
      InitializeComponent();
    }
  }
}
