/*
 * Holds the state of the file source picker. On construction it reads dates, the file id,
 * credentials and options from named ranges in the active Excel workbook, then restores the
 * workbook's previously active connection. Choosing a connection triggers LoadData, which takes
 * one of two paths. It either lists files, fetched once and filtered locally or searched on the
 * server, and reselects the current or starting file, or, for services that pick their own file,
 * it loads that file and its years. Setting Years picks the year holding EndDate, and setting Year
 * pulls StartDate and EndDate inside that year. Errors become ErrorMessage, while manage or
 * expired connection errors show a manage link instead.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.FileSources
{
    public class FileSourcesViewModel : ViewModelBase
    {
        private bool _isLoading;
        private string _errorMessage;
        private bool _ShowManageLink;
        private DateTime _startDate;
        private DateTime _endDate;
        private ConnectionService _connectionService;
        private string _searchString;
        private IEnumerable<AccountingFileDto> _AccountingFiles;
        private AccountingFileDto _selectedAccountingFile;
        private IEnumerable<IYear> _years;
        private IYear _year;
        private XpaImportMode _xpaImportMode;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public bool ShowManageLink
        {
            get => _ShowManageLink;
            set
            {
                _ShowManageLink = value;
                // Showing the manage link clears any error message, so this setter never leaves
                // both visible. Hiding the link leaves the message alone.
                if (value)
                    ErrorMessage = null;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// File id read from the workbook. LoadData uses it to preselect a file when nothing is
        /// selected yet, or to load the file directly for services that select their own file.
        /// </summary>
        public string StartingFileId { get; set; }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This refers to the email in the Pelvetro connection
        /// </summary>
        public string Username { get; set; }

        public string Password { get; set; }

        public bool ShowComparatives { get; set; }

        public bool ShowVariance { get; set; }

        public IEnumerable<ConnectionService> ConnectionServices { get; set; }

        public ConnectionService ConnectionService
        {
            get => _connectionService;
            set
            {
                _connectionService = value;
                OnPropertyChanged();

                // A non-null connection starts loading its files straight away, without awaiting.
                // The derived connection flags are then re-announced for the bindings. Setting
                // null only refreshes the flags.
                if (value != null)
                    LoadData();
                OnPropertyChanged(nameof(HasConnection));
                OnPropertyChanged(nameof(HasExcelConnection));
                OnPropertyChanged(nameof(HasCirrusConnection));
                OnPropertyChanged(nameof(HasPelvetroConnection));
                OnPropertyChanged(nameof(HasNormalApiConnection));
                OnPropertyChanged(nameof(HasApiConnection));
            }
        }
        /// <summary>
        /// Return if there is an active connection. This can be to an Excel data workbook or to an api connection.
        /// </summary>
        public bool HasConnection
        {
            get => ConnectionService != null;
        }

        public bool HasApiConnection
        {
            // True for any connection that is not an ExcelService, whatever its ApiType.
            get => ConnectionService != null && !HasExcelConnection;
        }

        public bool HasExcelConnection
        {
            get => ConnectionService is ExcelService;
        }

        public bool HasCirrusConnection
        {
            get => ConnectionService?.ApiType == ApiType.Cirrus;
        }

        public bool HasPelvetroConnection
        {
            get => ConnectionService?.ApiType == ApiType.Pelvetro;
        }

        public bool HasNormalApiConnection
        {
            // ApiType is compared through a null-conditional, so this is also true when no
            // connection is set, and for an ExcelService.
            get => !HasCirrusConnection && !HasPelvetroConnection;
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                // The field is stored before ApplySearch runs, because both search paths read
                // _searchString rather than the incoming value.
                _searchString = value;
                ApplySearch();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Full unfiltered list used by local filtering. It is only filled when the service does
        /// not search on the server.
        /// </summary>
        public IEnumerable<AccountingFileDto> AllAccountingFiles { get; set; }

        public IEnumerable<AccountingFileDto> AccountingFiles
        {
            get => _AccountingFiles;
            set
            {
                _AccountingFiles = value;
                OnPropertyChanged();
            }
        }

        public AccountingFileDto SelectedAccountingFile
        {
            get => _selectedAccountingFile;
            set
            {
                _selectedAccountingFile = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasSelectedFile));
            }
        }

        public IEnumerable<IYear> Years
        {
            get => _years;
            set
            {
                _years = value;
                OnPropertyChanged();
                // Picks the first year that contains EndDate. When none does, the Year setter
                // throws, so assigning Years raises that exception to the caller. With years
                // sorted newest first, the newest matching year wins.
                Year = _years.FirstOrDefault(y => y.IsInYear(EndDate));
            }
        }

        public IYear Year
        {
            get => _year;
            set
            {
                // A null year throws. A StartDate left at default or outside the year snaps to the
                // first period's start, and EndDate does the same with the last period's end. A
                // date already inside the year is kept.
                _year = value ?? throw new Exception("The Workpaper year does not match any years in the provided file.");
                if (StartDate == default || !Year.IsInYear(StartDate))
                    StartDate = _year.Periods.First().StartDate;
                if (EndDate == default || !Year.IsInYear(EndDate))
                    EndDate = _year.Periods.Last().EndDate;
                OnPropertyChanged();
                // StartDates, EndDates and ShowPeriodDates are computed from Year, so they are
                // announced here rather than stored.
                OnPropertyChanged(nameof(StartDates));
                OnPropertyChanged(nameof(EndDates));
                OnPropertyChanged(nameof(ShowPeriodDates));
            }
        }

        public XpaImportMode XpaImportMode
        {
            get => _xpaImportMode;
            set
            {
                _xpaImportMode = value;
                OnPropertyChanged();
            }
        }

        public bool HasSelectedFile
        {
            get => SelectedAccountingFile != null;
        }

        public bool ShowPeriodDates
        {
            get => Year != null;
        }

        public IEnumerable<DateTime> StartDates
        {
            // Null when no year is chosen. Otherwise it holds one entry per period, in the order
            // the year supplies its periods.
            get => Year?.Periods?.Select(p => p.StartDate).ToList();
        }

        public IEnumerable<DateTime> EndDates
        {
            get => Year?.Periods?.Select(p => p.EndDate).ToList();
        }

        public LoadCommand LoadCommand { get; set; }
        public CloseCommand CancelCommand { get; set; }
        public ClearSearchCommand ClearSearchCommand { get; set; }
        public RefreshCommand RefreshCommand { get; set; }
        public SetupConnectionCommand SetupConnectionCommand { get; set; }
        public SelectFileCommand SelectFileCommand { get; set; }

        public FileSourcesViewModel()
        {
            try
            {
                var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;

                var rangeEndDate = DateUtils.GetWorkbookEndDate(workbook);
                var rangeStartDate = DateUtils.GetWorkbookStartDate(workbook);

                var rangeFileId = RangeUtils.GetRangeValue(workbook, "Cl_FileId");
                var rangeUsername = RangeUtils.GetRangeValue(workbook, "Cl_SoftwareUsername");
                var rangePassword = RangeUtils.GetRangeValue(workbook, "Cl_SoftwarePassword");
                var rangeShowComparatives = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareComparatives");
                var rangeShowIsOngoing = RangeUtils.GetRangeValue<bool>(workbook, "Cl_SoftwareVariance");

                if (rangeEndDate == default)
                {
                    // By default set the year endDates and startDate to the prior FinancialYear
                    EndDate = StartDate = DateUtils.PreviousFinancialYearEnd(DateTime.Now);
                }
                else if (rangeStartDate == default)
                {
                    // if the workbook is dated but there is no start date defined
                    // just use the endDate and previous financial year end
                    EndDate = rangeEndDate;
                    StartDate = DateUtils.PreviousFinancialYearEnd(rangeEndDate);
                }
                else
                {
                    // otherwise both are defined so use ina the existing period
                    EndDate = rangeEndDate;
                    StartDate = rangeStartDate;
                }

                StartingFileId = rangeFileId;
                ShowComparatives = rangeShowComparatives;
                ShowVariance = rangeShowIsOngoing;
                Username = rangeUsername;
                Password = rangePassword;
                // Read with the typed overload, like the two boolean options above.
                XpaImportMode = RangeUtils.GetRangeValue<XpaImportMode>(workbook, "Cl_XPAImportMode");

                LoadCommand = new LoadCommand(this);
                CancelCommand = new CloseCommand(this);
                ClearSearchCommand = new ClearSearchCommand(this);
                RefreshCommand = new RefreshCommand(this);
                SetupConnectionCommand = new SetupConnectionCommand(this);
                SelectFileCommand = new SelectFileCommand(this);

                // Runs after the commands and workbook values are in place. Restoring a connection
                // sets ConnectionService, which immediately starts LoadData using StartingFileId
                // and the dates.
                LoadConnectionService(workbook);
            }
            catch (Exception ex)
            {
                // Any failure while reading the workbook or restoring the connection is shown as
                // the error message instead of escaping the constructor.
                ErrorMessage = ex.GetBestMessage();
            }
        }

        private void LoadConnectionService(Workbook workbook)
        {
            ConnectionServices = ConnectionService.GetAvailableConnectionServicesForActiveWorkbook(workbook);
            var previousService = ConnectionService.GetActiveConnectionService(workbook);
            // The stored active service is matched by Name to an instance from ConnectionServices,
            // so the selection is one of the listed objects. If no name matches, ConnectionService
            // stays null and nothing loads.
            if (previousService != null)
                ConnectionService =  ConnectionServices.FirstOrDefault(s => s.Name == previousService.Name);
        }

        public async Task LoadData(bool refreshErrorMessage = true)
        {
            // Passing false keeps any message already shown. The manage link is always hidden and
            // loading is flagged before the fetch.
            if (refreshErrorMessage)
                ErrorMessage = null;
            ShowManageLink = false;
            IsLoading = true;

            try
            {
                try
                {
                    // The list is emptied first, so files from a previous connection are not shown
                    // while the new fetch runs.
                    AccountingFiles = Enumerable.Empty<AccountingFileDto>();

                    // The file to reselect is the current selection if there is one, otherwise the
                    // workbook's StartingFileId. Further down it is matched against either FileId
                    // or Uri.
                    var selectFirstFileId = SelectedAccountingFile != null ? SelectedAccountingFile.FileId : StartingFileId;

                    if (!ConnectionService.SelectsOwnFile)
                    {
                        if (ConnectionService.ServerSideFileSearch)
                        {
                            // The server-side search fills AccountingFiles with the current search
                            // text already applied.
                            await ServerSideSearch(_searchString);
                        }
                        else
                        {
                            // Otherwise all files are fetched once, and ApplySearch filters them
                            // locally with the current search text.
                            AllAccountingFiles = await ConnectionService.GetAccountingFiles();
                            ApplySearch();
                        }

                        // if a start file is provided, highlight it in the client list if it exists
                        if (!string.IsNullOrEmpty(selectFirstFileId))
                            SelectedAccountingFile = AccountingFiles.FirstOrDefault(f => f.FileId == selectFirstFileId || f.Uri == selectFirstFileId);
                    }
                    else if(ConnectionService.SelectsOwnFile && !string.IsNullOrWhiteSpace(StartingFileId))
                    {
                        // Services that pick their own file load the workbook's file directly,
                        // together with its years, newest first. Without a StartingFileId nothing
                        // is loaded here, and the file has to be chosen through SelectFileCommand.
                        SelectedAccountingFile = ConnectionService.GetAccountingFile(StartingFileId);

                        Years = ConnectionService.GetYears(SelectedAccountingFile.FileId).OrderByDescending(y => y.EndDate);
                    }

                    // For locally filtered lists, a service that lists files but returns zero of
                    // them shows the manage link rather than an empty list.
                    if (!ConnectionService.ServerSideFileSearch)
                        ShowManageLink = !AccountingFiles.Any() && !ConnectionService.SelectsOwnFile;
                }
                catch (Exception ex)
                {
                    // Errors whose message mentions the manage page or an expired connection show
                    // the manage link instead of the message text.
                    if (ex.Message.Contains("connections/manage") || ex.Message.Contains("connection has expired"))
                    {
                        ShowManageLink = true;
                    }
                    else
                    {
                        ErrorMessage = ex.GetBestMessage();
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                // The outer handler catches anything thrown by the inner handlers themselves and
                // shows the raw message.
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async void ApplySearch()
        {
            // With server-side search, every change of the search text queries the service again.
            if (ConnectionService.ServerSideFileSearch)
            {
                await ServerSideSearch(_searchString);
            }
            else
            {
                // Local filtering is a current-culture, case-insensitive substring match on
                // FileName. For example, "hold" matches "Holdings Ltd". A null or empty search
                // shows the full list.
                AccountingFiles = string.IsNullOrEmpty(_searchString)
                ? AllAccountingFiles
                : AllAccountingFiles.Where(f => f.FileName.Contains(_searchString, StringComparison.CurrentCultureIgnoreCase)).ToList();
            }
        }

        private async Task ServerSideSearch(string search)
        {
            try
            {
                // Clears both the error and the manage link first, so each search reports only its
                // own outcome.
                ErrorMessage = null;
                ShowManageLink = false;
                IsLoading = true;

                // The returned files replace the shown list directly. AllAccountingFiles is not
                // touched on this path.
                AccountingFiles = await ConnectionService.GetAccountingFiles(search);                
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("connections/manage") || ex.Message.Contains("connection has expired"))
                {
                    ShowManageLink = true;
                }
                else
                {
                    ErrorMessage = ex.GetBestMessage();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
    }

    /// <summary>
    /// Plain holder for a finished choice: the connection, the file, the display options, the
    /// period dates and optional dataset ids.
    /// </summary>
    public class ConnectionSelectionDetails
    {
        public ConnectionService ConnectionService { get; set; }
        public AccountingFileDto AccountingFile { get; set; }
        public bool ShowComparatives { get; set; }
        public bool ShowVariance { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public Guid? CirrusDatasetId { get; set; }
        public Guid? CirrusComparativeDatasetId { get; set; }
    }
}
