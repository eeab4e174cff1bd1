/*
 * Backs a ledger window for one account. Initialise reads the active workbook's connection, file
 * id and period dates, shifts or clears the dates when the window shows comparatives, then calls
 * LoadLedgers. LoadLedgers is public, so it can run again later. CirrusService connections query
 * by dataset and also fetch an add-journal URL, while other services need both dates. Debit,
 * credit and balance totals are derived from the loaded rows.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Ledger
{
    public class LedgerViewModel : ViewModelBase
    {
        public readonly Window Window;
        /// <summary>
        /// When true, the window shows the comparative period: Initialise shifts or clears the
        /// dates and reads the comparative dataset id.
        /// </summary>
        private readonly bool _forComparatives;
        private string _errorMessage;
        private bool _isLoading;
        private bool _includeApiLedgers;
        private bool _isCirrus;
        private IEnumerable<LedgerRow> _ledgers;
        private bool _groupByAccount;
        private string _addJournalUrl;
        public string FileId { get; set; }
        public string DatasetId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string AccountId { get; set; }

        public ConnectionService ConnectionService { get; set; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public bool IncludeApiLedgers
        {
            get => _includeApiLedgers;
            set
            {
                _includeApiLedgers = value;
                OnPropertyChanged();
            }
        }

        public bool IsCirrus
        {
            get => _isCirrus;
            set
            {
                _isCirrus = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<LedgerRow> Ledgers
        {
            get => _ledgers;
            set
            {
                _ledgers = value;
                // Grouping is switched on when at least one row carries a non-empty Account. The
                // totals are re-announced because they are computed from the rows.
                GroupByAccount = value.Any(l => !string.IsNullOrEmpty(l.Account));
                OnPropertyChanged();
                OnPropertyChanged(nameof(TotalDebit));
                OnPropertyChanged(nameof(TotalCredit));
                OnPropertyChanged(nameof(TotalBalance));
            }
        }

        public bool GroupByAccount
        {
            get => _groupByAccount;
            set
            {
                _groupByAccount = value;
                OnPropertyChanged();
            }
        }

        public decimal TotalDebit
        {
            // Rows with no debit are skipped. With no rows loaded, the total is zero.
            get => Ledgers?.Where(l => l.Debit.HasValue).Sum(l => l.Debit.Value) ?? 0.0m;
        }

        public decimal TotalCredit
        {
            get => Ledgers?.Where(l => l.Credit.HasValue).Sum(l => l.Credit.Value) ?? 0.0m;
        }

        public string TotalBalance
        {
            // Shows the larger side minus the smaller as currency, marked Dr or Cr. For example,
            // debits of 150 and credits of 100 give 50 Dr, and equal totals give zero Dr.
            get => TotalDebit >= TotalCredit ? $"{TotalDebit - TotalCredit:C} Dr" : $"{TotalCredit - TotalDebit:C} Cr";
        }

        public string AddJournalUrl
        {
            get => _addJournalUrl;
            set
            {
                _addJournalUrl = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasAddJournalUrl));
            }
        }

        public bool HasAddJournalUrl
        {
            get => !string.IsNullOrEmpty(AddJournalUrl);
        }

        public OkCommand OkCommand { get; set; }
        public RefreshCommand RefreshCommand { get; set; }
        public ExcelCommand ExcelCommand { get; set; }
        public AddJournalCommand AddJournalCommand { get; set; }
        public EditJournalCommand EditJournalCommand { get; set; }

        /// <summary>
        /// Only stores the arguments and builds the commands. Initialise must be awaited afterwards
        /// to read the workbook and load rows.
        /// </summary>
        public LedgerViewModel(Window window, string accountId, bool forComparatives)
        {
            Window = window;
            AccountId = accountId;
            _forComparatives = forComparatives;
            OkCommand = new OkCommand(this);
            RefreshCommand = new RefreshCommand(this);
            ExcelCommand = new ExcelCommand(this);
            AddJournalCommand = new AddJournalCommand(this);
            EditJournalCommand = new EditJournalCommand(this);
        }

        public async Task Initialise()
        {
            try
            {
                var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                try
                {
                    // All workbook reads sit inside this inner try, so the workbook reference is
                    // released in the finally even if a read or the journal URL request fails.
                    ConnectionService = ConnectionService.GetActiveConnectionService(workbook);
                    FileId = RangeUtils.GetRangeValue(workbook, "Cl_FileId");
                    StartDate = DateUtils.GetWorkbookStartDate(workbook);
                    EndDate = DateUtils.GetWorkbookEndDate(workbook);

                    if (ConnectionService is CirrusService cirrusService)
                    {
                        IsCirrus = true;
                        // Which dataset range is read depends on whether the window shows
                        // comparatives.
                        DatasetId = RangeUtils.GetRangeValue(workbook, _forComparatives ? "Cl_ComparativeDatasetId" : "Cl_DatasetId");
                        // Loading is flagged before the journal URL request. The outer catch
                        // resets it if anything fails before LoadLedgers runs.
                        IsLoading = true;
                        AddJournalUrl = await cirrusService.GetAddJournalUrl(FileId, DatasetId);
                    }
                }
                finally
                {
                    ComHelper.ReleaseCom(ref workbook, "workbook", true);
                }

                if (_forComparatives)
                {
                    if (IsCirrus)
                    {
                        // For CirrusService both dates are cleared and passed as null, which its
                        // GetLedgers accepts.
                        StartDate = null;
                        EndDate = null;
                    }
                    else
                    {
                        // Other services need real dates. The start moves back one year, and the
                        // end moves to the last day of the same month a year earlier, so a
                        // leap-day end lands on the 28th. Both workbook dates must already be set,
                        // because Value is read here.
                        StartDate = StartDate.Value.AddYears(-1);
                        EndDate = new DateTime(EndDate.Value.Year - 1, EndDate.Value.Month, DateTime.DaysInMonth(EndDate.Value.Year - 1, EndDate.Value.Month));
                    }
                }

                await LoadLedgers();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading data");
                ErrorMessage = ex.Message;
                IsLoading = false;
            }
        }

        public async Task LoadLedgers()
        {
            IsLoading = true;
            ErrorMessage = null;

            try
            {
                // CirrusService queries by dataset with nullable dates and returns early. The
                // finally still clears the loading flag.
                if (ConnectionService is CirrusService cirrusService)
                {
                    Ledgers = await cirrusService.GetLedgers(FileId, DatasetId, AccountId, StartDate, EndDate, IncludeApiLedgers);
                    return;
                }

                if (!StartDate.HasValue || !EndDate.HasValue)
                {
                    // Thrown inside the try, so it becomes the shown error message instead of
                    // escaping to the caller.
                    throw new ArgumentException("Missing start or end date values");
                }

                Ledgers = await ConnectionService.GetLedgers(FileId, AccountId, StartDate.Value, EndDate.Value);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading data");
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
