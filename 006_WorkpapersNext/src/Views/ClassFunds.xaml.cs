/*
 * Code-behind for a panel that lists accounting files from a connection service and loads the
 * chosen one into the active Excel workbook. When the panel loads, it reads the period end date
 * from the workbook, or uses the previous financial year end if that read fails, and then fetches
 * the file list. Search text filters the full list into the bound AccountingFiles view. Load hides
 * the panel and, inside a loader, writes client details and period dates into the workbook, then
 * refreshes the trial balance with Excel events turned off. Errors that mention the connections
 * manage page show a setup link instead of the error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using MessageBox = System.Windows.MessageBox;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using Process = System.Diagnostics.Process;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Interaction logic for ClassFunds.xaml
    /// </summary>
    internal partial class ClassFunds : INotifyPropertyChanged
    {
        private readonly ClassConnectionService _classConnectionService;
        private DateTime? _balanceDate;
        private IEnumerable<AccountingFileDto> _AccountingFiles;
        private bool _IsLoading;
        private string _Error;
        private string _SearchString;
        private bool _ShowManageLink;

        public DateTime? BalanceDate
        {
            get { return _balanceDate; }
            set
            {
                _balanceDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unfiltered result of the last successful load; ApplySearch always filters from this
        /// list, so clearing the search restores every file.
        /// </summary>
        public IEnumerable<AccountingFileDto> AllAccountingFiles { get; set; }

        public IEnumerable<AccountingFileDto> AccountingFiles
        {
            get { return _AccountingFiles; }
            set
            {
                _AccountingFiles = value;
                OnPropertyChanged();
            }
        }

        public AccountingFileDto SelectedAccountingFile { get; set; }

        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                OnPropertyChanged();
            }
        }

        public bool IsError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }

        public string Error
        {
            get { return _Error; }
            set
            {
                _Error = value;
                // IsError has no setter and is computed from Error, so its change notice has to be
                // raised here.
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(IsError));
            }
        }

        public string SearchString
        {
            get { return _SearchString; }
            set
            {
                _SearchString = value;
                // The filter runs before the notice, so bindings see the updated list and text
                // together; a null or empty value shows every file.
                ApplySearch();
                OnPropertyChanged();
            }
        }

        public bool ShowManageLink
        {
            get { return _ShowManageLink; }
            set
            {
                _ShowManageLink = value;
                // Turning the link on clears Error, so the link and an error message never show at
                // the same time.
                if (value)
                {
                    Error = null;
                }
                OnPropertyChanged();
            }
        }

        public ClassFunds()
        {
            _classConnectionService = new ClassConnectionService();
            // DataContext is set before InitializeComponent, so bindings in the markup resolve
            // against this instance.
            DataContext = this;
            InitializeComponent();
            Loaded += MainWindow_Loaded;
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The named range holds an OLE Automation date as a double; a missing range or a
                // non-numeric value makes the cast throw, which leads to the fallback below.
                var balanceDate = (double) AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.GetRangeValueObject("PeriodEndDate");
                BalanceDate = DateTime.FromOADate(balanceDate);
            }
            catch (Exception)
            {
                BalanceDate = DateUtils.PreviousFinancialYearEnd(DateTime.Now);
            }
            await LoadFiles();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public async Task LoadFiles()
        {
            // An empty string counts as no error because IsError uses IsNullOrEmpty; the manage
            // link is hidden until this load decides otherwise.
            Error = string.Empty;
            IsLoading = true;
            ShowManageLink = false;
            try
            {
                AllAccountingFiles = await _classConnectionService.GetAccountingFiles();
                ApplySearch();
            }
            catch (Exception e)
            {
                // This error is recognised only by the manage page path in its message text.
                if (e.Message.Contains("connections/manage"))
                {
                    ShowManageLink = true;
                }
                else
                {
                    Error = e.Message;
                }
            }
            finally
            {
                // Runs on success and on failure, so the loading indicator is always cleared.
                IsLoading = false;
            }
        }

        private void ApplySearch()
        {
            if (!string.IsNullOrEmpty(_SearchString))
            {
                // Case-insensitive substring match using the current culture, so a search for "ab"
                // matches "Abc Trust". ToList keeps the result as a fixed list rather than a lazy
                // query.
                AccountingFiles = AllAccountingFiles.Where(f => f.FileName.Contains(_SearchString, StringComparison.CurrentCultureIgnoreCase))
                    .ToList();
            }
            else
            {
                AccountingFiles = AllAccountingFiles;
            }
        }

        private async void Load_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedAccountingFile == null)
            {
                MessageBox.Show(@"Please select a file first");
                return;
            }

            // The panel is hidden first, but the lambda still reads SelectedAccountingFile and
            // BalanceDate from this instance.
            Close();
            UIUtils.RunLoader(() =>
            {
                Workbook thisWorkbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                try
                {
                    // Events are off while the workbook is written so that Excel event handlers do
                    // not fire; the finally block turns them back on even if a step throws.
                    AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;
                    // Runs the async call on the thread pool and blocks for its result; any
                    // failure surfaces as an AggregateException.
                    var details = Task.Run(async () => await _classConnectionService.GetClientDetails(SelectedAccountingFile)).Result;
                    UserActions.UpdateClientDetails(thisWorkbook, details);
                    if (BalanceDate.HasValue)
                    {
                        UserActions.UpdatePeriodDates(thisWorkbook, BalanceDate.Value);
                    }
                    UserActions.RefreshTrialBalance(thisWorkbook);
                }
                finally
                {
                    AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
                    // Releases the COM reference taken at the start of the lambda.
                    if (thisWorkbook != null)
                        Marshal.ReleaseComObject(thisWorkbook);
                }
            });
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            Utils.GetMainPane()?.HidePanel();
        }

        private void SetupClassConnection_Click(object sender, RoutedEventArgs e)
        {
            // The base URL comes from app settings, and the appended path matches the text that
            // LoadFiles checks for.
            Process.Start(AppState.Settings.AppSettings.Settings["siteBaseUrl"].Value + "/connections/manage");
        }

        private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return in the search box moves focus to the list.
                ListBox.Focus();
            }
        }

        private async void Refresh(object sender, RoutedEventArgs e)
        {
            await LoadFiles();
        }

        private void ClearSearch(object sender, RoutedEventArgs e)
        {
            // Going through the setter reruns ApplySearch, so the full list comes back.
            SearchString = null;
        }
    }
}
