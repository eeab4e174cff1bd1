/*
 * Hosts the workpaper items window and binds it to a WorkpaperItemsViewModel created in either
 * constructor. The load event starts the model's async data load, and the closing event calls the
 * model's OnClose. When a data grid cell takes focus, focus moves to the first control inside it;
 * a check box found there is also toggled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Utilities;
using Window = System.Windows.Window;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Workpapers.Next.Views.WorkpaperItems
{
    /// <summary>
    /// Interaction logic for WorkpaperItemsView.xaml
    /// </summary>
    public partial class WorkpaperItemsWindow : Window
    {
        private WorkpaperItemsViewModel _viewModel;

        public WorkpaperItemsWindow(Workbook workbook, string sheetId = null)
        {
            // The DataContext is set before InitializeComponent, so bindings parsed from XAML find
            // the model already in place.
            _viewModel = new WorkpaperItemsViewModel(this, workbook, sheetId);
            DataContext = _viewModel;
            InitializeComponent();
        }

        public WorkpaperItemsWindow(Worksheet worksheet)
        {
            _viewModel = new WorkpaperItemsViewModel(this, worksheet);
            DataContext = _viewModel;
            InitializeComponent();
        }

        private async void WorkpaperItemsView_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadData();
        }

        private void WorkpaperItemsWindow_OnClosing(object sender, CancelEventArgs e)
        {
            _viewModel.OnClose();
        }

        private void UIElement_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // This is an exact type match, so cells of a type derived from DataGridCell are not
            // handled.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                var control = UIUtils.GetFirstChildByType<Control>(e.OriginalSource as DataGridCell);
                if (control != null)
                {
                    control.Focus();
                    if (control is CheckBox checkbox)
                    {
                        // This toggles a checked or unchecked box on cell focus, so one click both
                        // enters and flips it; a null (indeterminate) state stays null.
                        checkbox.IsChecked = checkbox.IsChecked == null ? (bool?)null : !checkbox.IsChecked;
                    }
                }
            }
        }
    }
}
