using System.Windows;
using AddinExpress.MSO;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Views.Melrivex
{
  /// <summary>
  /// Codebehind for MelrivexData.xaml
  /// </summary>
  public partial class MelrivexData
  {
    private readonly MelrivexDataViewModel _viewModel;

    /// <summary>
    /// Constructor: Injections the view model.
    /// </summary>
    public MelrivexData(ConnectionSelectionDetails details, MelrivexService service)
    {
      // The view model is created before InitializeComponent so bindings resolve against it from
      // the start.
      _viewModel = new MelrivexDataViewModel(this, details, service);
      DataContext = _viewModel;
      InitializeComponent();
      Loaded += MelrivexDataView_OnLoaded;
    }

    /// <summary>
    /// Load data from API.
    /// </summary>
    private async void MelrivexDataView_OnLoaded(object sender, RoutedEventArgs e)
    {
      // Datasets are fetched from the API once the window has loaded; the handler then
      // unsubscribes so a later Loaded does not fetch again.
      await _viewModel.LoadData();
      Loaded -= MelrivexDataView_OnLoaded;
    }
  }
}
