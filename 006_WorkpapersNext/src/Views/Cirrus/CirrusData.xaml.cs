/*
 * Code-behind for the Cirrus dataset selection window. It builds a CirrusDataViewModel from the
 * connection details and service, binds it, and loads the datasets when the window first loads.
 */
using System.Windows;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Views.Cirrus
{
    /// <summary>
    /// Interaction logic for CirrusData.xaml
    /// </summary>
    public partial class CirrusData
    {
        private readonly CirrusDataViewModel _viewModel;

        public CirrusData(ConnectionSelectionDetails details, CirrusService service)
        {
            // DataContext is set before InitializeComponent so the XAML bindings find the view
            // model as they are created.
            _viewModel = new CirrusDataViewModel(this, details, service);
            DataContext = _viewModel;

            InitializeComponent();
        }

        private async void CirrusDataView_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadData();
            // Unsubscribing after the first load keeps LoadData from running again if Loaded is
            // raised later.
            Loaded -= CirrusDataView_OnLoaded;
        }
    }
}
