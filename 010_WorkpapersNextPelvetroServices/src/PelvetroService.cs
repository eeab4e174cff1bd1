/*
 * Reads accounts, balances, periods and ledger entries from an XPA file through XpaRepository and
 * shapes them into the DTOs the rest of the program uses. Each public method runs its own query,
 * and the repository opens and closes a connection for each one, so no connection state carries
 * over between calls. GetLedgers is the main composite path. It checks the account id, loads the
 * account and its filtered entries, and for balance sheet accounts finds the financial year
 * through GetYears and puts opening balance rows in front. Year and trial balance work goes to
 * query classes that call back into this service.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using Workpapers.Next.DTOs;
using Workpapers.Next.PelvetroServices.Extensions;
using Workpapers.Next.PelvetroServices.DTOs;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.PelvetroServices.Queries;
using ClientDetail = Workpapers.Next.DTOs.ClientDetail;

namespace Workpapers.Next.PelvetroServices
{
    public class PelvetroService
    {
        /// <summary>
        /// The same path is passed to the repository and returned as the FileId of the DTOs built
        /// here.
        /// </summary>
        private readonly string _filePath;
        private readonly XpaRepository _repository;

        public PelvetroService(string filePath)
        {
            _filePath = filePath;
            _repository = new XpaRepository(filePath);
        }

        public AccountingFileDto GetAccountingFile()
        {
            // An empty or null path returns null without touching the repository.
            if (string.IsNullOrEmpty(_filePath))
            {
                return null;
            }

            try
            {
                // First throws when the Details table is empty. That failure, like a missing or
                // unreadable file, is wrapped below with the "Unable to open" prefix.
                var detail = _repository
                .SelectQuery<Detail>("Select top 1 * from Details")
                .First();

                return new AccountingFileDto
                {
                    FileId = _filePath,
                    FileName = detail.Organisation
                };
            }
            catch (Exception e)
            {
                throw new Exception("Unable to open selected file. " + e.Message, e);
            }
        }

        public ClientDetail GetClientDetail()
        {
            var detail = _repository
                .SelectQuery<Detail>("Select top 1 * from Details")
                .First();

            return new ClientDetail
            {
                FileId = _filePath,
                Name = detail.Organisation,
                ABN = detail.ACN
            };
        }

        public IEnumerable<Balance> GetBalances(int year)
        {
            var queryParams = new Dictionary<string, string>()
            {
                { "@YearNumber", year.ToString() }
            };

            return _repository.SelectQuery<Balance>(
                "Select * from Balances where [Year Number] = @YearNumber",
                queryParams);
        }

        public IEnumerable<Account> GetAccounts()
        {
            return _repository.SelectQuery<Account>("Select * from Accounts");
        }

        private Account GetAccount(string accountId)
        {
            var query = @"
                SELECT *

                FROM Accounts

                WHERE 
                [Account Code] = @AccountCode
            ";

            var queryParams = new Dictionary<string, string>
            {
                { "@AccountCode", accountId.GetAccountCode() }
            };

            // The sub-code filter is appended after the code filter. OleDb binds parameters by
            // position, so the sub-code parameter is also added last.
            if (accountId.HasAccountSubCode())
            {
                query += "AND [Account SubCode] = @AccountSubCode";
                queryParams.Add("@AccountSubCode", accountId.GetAccountSubCode());
            }

            var account = _repository.SelectQuery<Account>(
                query,
                queryParams)
                .FirstOrDefault();

            if (account == null)
            {
                throw new Exception("Unable to find Account Code of " + accountId);
            }
            return account;
        }

        public IEnumerable<PeriodDate> GetPeriods()
        {
            return _repository.SelectQuery<PeriodDate>(@"Select * from [Period Dates]");
        }

        public IEnumerable<Year> GetYears()
        {
            // YearsQuery calls GetPeriods on this service and turns each period row into a Year.
            var query = new YearsQuery(this);

            return query.Handle();
        }

        public IEnumerable<PelvetroTrialBalanceRow> GetTrialBalance(DateTime startDate, DateTime endDate,
            XpaImportMode xpaImportMode)
        {
            var query = new TrialBalanceQuery(this);

            return query.Handle(startDate, endDate, xpaImportMode);
        }

        public IEnumerable<LedgerRow> GetLedgers(string accountId, DateTime startDate, DateTime endDate)
        {
            // Strips the "Total" marker, so "123Total" queries account "123". An id that was only
            // "Total" becomes empty and is rejected below.
            accountId = accountId.Replace("Total", string.Empty);

            if (string.IsNullOrWhiteSpace(accountId))
            {
                throw new ArgumentException("Unable to query accounts for empty account id.");
            }

            if (accountId.Length < 3)
            {
                throw new ArgumentException("Unable to query accounts for this account number.");
            }

            // GetAccount throws when no account matches, so the code below can rely on account
            // being non-null.
            var account = GetAccount(accountId);
            var entries = GetLedgerEntries(accountId, startDate, endDate).ToList();
            // Passed to each entry row and reused for the opening balance rows. It is true only
            // when the entries span more than one distinct sub-code.
            var showAccountNumbers = entries.Select(e => e.AccountSubCode).Distinct().Count() > 1;
            var ledgers = entries
                .Select(a => (LedgerRow)new PelvetroLedgerRow(a, showAccountNumbers))
                .ToList();

            if (account.IsBalanceSheet)
            {
                // Only balance sheet accounts get opening balance rows. GetYear throws when the
                // range lies outside every year, or when it starts before the year that contains
                // its end date.
                var year = GetYear(startDate, endDate);

                var openingBalanceIndex = 0;
                var openingBalances = GetOpeningBalances(accountId, year.Id);
                // When any opening balance has a sub-code, the rows without one are dropped: with
                // balances for a blank sub-code, "01" and "02", only "01" and "02" remain.
                if (openingBalances.Any(b => !string.IsNullOrWhiteSpace(b.AccountSubCode)))
                {
                    openingBalances = openingBalances.Where(b => !string.IsNullOrWhiteSpace(b.AccountSubCode)).ToList();        
                }
                openingBalances.ForEach(b =>
                {
                    // Inserting at a rising index keeps the opening rows at the top, in their code
                    // and sub-code order, ahead of all entries.
                    ledgers.Insert(openingBalanceIndex, new LedgerRow
                    {                        
                        Account = showAccountNumbers ? b.FullAccountCode : null,
                        Date = startDate,
                        Description = $"{b.FullAccountCode} Opening Balance",
                        Balance = b.OpeningValue
                    });
                    openingBalanceIndex++;
                });
            }

            return ledgers;
        }

        private IEnumerable<Entry> GetLedgerEntries(string accountId, DateTime startDate, DateTime endDate)
        {
            var query = @"
                SELECT *

                FROM Entries

                WHERE 
                [Account Code] = @AccountCode
                AND [Transaction Date] >= @StartDate 
                AND [Transaction Date] <= @EndDate
                AND [Audit Flag] = 0
                AND [Delete Flag] = 0
                AND [Unposted Flag] = 0
            ";

            // Dates are passed as dd/MM/yyyy text, because the repository takes every parameter
            // value as a string.
            var queryParams = new Dictionary<string, string>
            {
                { "@AccountCode", accountId.GetAccountCode() },
                { "@StartDate", startDate.ToString("dd/MM/yyyy") },
                { "@EndDate", endDate.ToString("dd/MM/yyyy") }
            };

            if (accountId.HasAccountSubCode())
            {
                query += "AND [Account SubCode] = @AccountSubCode";
                queryParams.Add("@AccountSubCode", accountId.GetAccountSubCode());
            }

            // Sorting happens in memory after the query returns: by code, then sub-code, then
            // transaction date.
            return _repository.SelectQuery<Entry>(query, queryParams)
                .OrderBy(e => e.AccountCode)
                .ThenBy(e => e.AccountSubCode)
                .ThenBy(e => e.TransactionDate);
        }

        public IEnumerable<string> TestAccounts()
        {
            return _repository.SelectQuery<Account>("Select * from Accounts").Select(a => a.ToString());
        }

        public IEnumerable<string> TestBalances()
        {
            return _repository.SelectQuery<Balance>("Select * from Balances").Select(a => a.ToString());
        }

        public List<Balance> GetOpeningBalances(string accountId, int yearNumber)
        {
            var query = @"
                SELECT *

                FROM Balances

                WHERE 
                [Account Code] = @AccountCode AND
                [Year Number] = @YearNumber
            ";

            var queryParams = new Dictionary<string, string>()
            {
                { "@AccountCode", accountId.GetAccountCode() },
                { "@YearNumber", yearNumber.ToString() }
            };

            if (accountId.HasAccountSubCode())
            {
                query += "AND [Account SubCode] = @AccountSubCode";
                queryParams.Add("@AccountSubCode", accountId.GetAccountSubCode());
            }

            // Balances with a zero opening value are dropped. An account with no non-zero balances
            // yields an empty list, and GetLedgers then adds no opening rows.
            return _repository.SelectQuery<Balance>(query, queryParams)
                .OrderBy(b => b.AccountCode)
                .ThenBy(b => b.AccountSubCode)
                .Where(b => b.OpeningValue != 0)
                .ToList();
        }

        private Year GetYear(DateTime startDate, DateTime endDate)
        {
            // The year is chosen by the end date, and the start date must then fall on or after
            // that year's start.
            var contains = GetYears().FirstOrDefault(y => y.IsInYear(endDate));
            if (contains == null)
            {
                throw new ArgumentException("XPA does not contain data for these dates.");
            }
            if (contains.StartDate > startDate)
            {
                throw new ArgumentException("The dates fall across multiple years in XPA.");
            }
            return contains;
        }
    }
}
