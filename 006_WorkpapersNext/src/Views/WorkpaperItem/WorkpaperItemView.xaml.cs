/*
 * Window for one workpaper item that can be opened from an Excel range, a worksheet, a workbook
 * with a sheet id, or an already loaded WorkpaperItemExpanded with its workbook. Each constructor
 * builds the matching WorkpaperItemViewModel with this window, binds it as DataContext, and then
 * loads the XAML. Data is fetched when the Loaded event fires, and the view model's OnClose runs
 * while the window is closing.
 */
using System.Windows;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Window = System.Windows.Window;

namespace Workpapers.Next.Views.WorkpaperItem
{
    public partial class WorkpaperItemView : Window
    {
        private WorkpaperItemViewModel _viewModel;
        
        public WorkpaperItemView(Microsoft.Office.Interop.Excel.Range range)
        {
            _viewModel = new WorkpaperItemViewModel(this, range);
            DataContext = _viewModel;
            InitializeComponent();
        }

        public WorkpaperItemView(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            _viewModel = new WorkpaperItemViewModel(this, sheet);
            DataContext = _viewModel;
            InitializeComponent();
        }

        public WorkpaperItemView(Microsoft.Office.Interop.Excel.Workbook workbook, string sheetId)
        {
            _viewModel = new WorkpaperItemViewModel(this, workbook, sheetId);
            DataContext = _viewModel;
            InitializeComponent();
        }
        
        public WorkpaperItemView(WorkpaperItemExpanded item, Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            _viewModel = new WorkpaperItemViewModel(this, item, workbook);
            DataContext = _viewModel;
            InitializeComponent();
        }

        public DTOs.Users.UserV2Dto SelectedUser { get; set; }

        /// <summary>
        /// The event arguments are not touched, so closing is never cancelled here.
        /// </summary>
        private void WorkpaperItemView_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _viewModel.OnClose();
        }

        /// <summary>
        /// Loading waits until the window is loaded, which keeps every constructor synchronous. The
        /// handler is async void because it is an event handler.
        /// </summary>
        private async void WorkpaperItemView_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadData();
        }
    }
}
