/*
 * Builds a two-year trial balance for a date range. It resolves the financial year and period
 * numbers, groups accounts under five class headers and attaches each account's current and
 * prior-year figures. It can fold sub-accounts into their parent, then flattens the tree with
 * totals and a net-profit row. Handle sets the import mode and the StartPeriod, EndPeriod and
 * IncludeYearEndAdj state that the helper methods read, so calls that share an instance overwrite
 * each other's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Core;
using Workpapers.Next.PelvetroServices.DTOs;
using Workpapers.Next.PelvetroServices.Model;
using Year = Workpapers.Next.PelvetroServices.DTOs.Year;

namespace Workpapers.Next.PelvetroServices.Queries
{
    internal class TrialBalanceQuery
    {
        private readonly PelvetroService _service;
        /// <summary>
        /// Set on each Handle call and read by PruneSubAccounts.
        /// </summary>
        private XpaImportMode _xpaImportMode;
        internal TrialBalanceQuery(PelvetroService service) => _service = service;
        internal IEnumerable<PelvetroTrialBalanceRow> Handle(DateTime startDate, DateTime endDate, XpaImportMode xpaImportMode)
        {
            _xpaImportMode = xpaImportMode;
            var year = GetYear(startDate, endDate);
            SetPeriods(year, startDate, endDate);
            var headers = GetHeaders();
            // Sorting by code and then sub-code fixes the row order under each header and the
            // order of sub-accounts under their parent.
            var accounts = _service.GetAccounts().OrderBy(a => a.AccountCode).ThenBy(a => a.AccountSubCode).ToList();
            var currentBalances = _service.GetBalances(year.Id).ToList();
            // Prior-year figures are looked up by the year Id one less than the current one, so
            // comparatives rely on consecutive year Ids.
            var comparativeBalances = _service.GetBalances(year.Id - 1).ToList();
            foreach (var header in headers)
            {
                // Type S accounts are skipped here and appear only as children of a type C account
                // with the same code; an S account with no such parent is never shown. Accounts
                // whose Class is not one of A, L, C, R or E match no header and are dropped.
                foreach (var account in accounts.Where(a => a.Class == header.Id && a.AccountType != "S"))
                {
                    var accountRow = CreateRow(header.Section, account, currentBalances, comparativeBalances);
                    header.ChildRows.Add(accountRow);
                    if (account.AccountType == "C")
                    {
                        var subAccounts = accounts.Where(sa =>
                            sa.AccountCode == account.AccountCode && sa.AccountType == "S").ToList();
                        foreach (var subAccount in subAccounts)
                        {
                            accountRow.ChildRows.Add(CreateRow(header.Section, subAccount, currentBalances, comparativeBalances));
                        }
                    }
                    // This runs for every account, not just type C ones; PruneSubAccounts checks
                    // the row's level and children itself.
                    PruneSubAccounts(account, accountRow);
                }
            }
            var list = new List<PelvetroTrialBalanceRow>();
            foreach (var header in headers)
            {
                list.AddRange(GetFinalRows(header));
            }
            // The net-profit row is computed from the full list before zero-balance rows are
            // filtered out.
            list.Add(PelvetroTrialBalanceRow.CreateNetProfitRow(list));
            list = list.Where(r => r.HasBalance).ToList();
            // SortOrder is the row's 1-based position after filtering. IndexOf scans the list for
            // each row, so the cost grows with the square of the row count.
            list.ForEach(r => r.SortOrder = list.IndexOf(r) + 1);
            return list;
        }

        private PelvetroTrialBalanceRow CreateRow(string section, Account account, IEnumerable<Balance> currentBalances, IEnumerable<Balance> comparativeBalances)
        {
            var row = PelvetroTrialBalanceRow.CreateForAccount(section, account);
            // Liability, equity and revenue figures are negated, so a stored -500 on a revenue
            // account shows as 500.
            var multiplier = account.Class == "L" || account.Class == "C" || account.Class == "R" ? -1 : 1;
            // Header rows skip the balance lookup and keep whatever figures CreateForAccount gave
            // them.
            if (row.IsHeader)
            {
                return row;
            }
            // The match uses the code and the exact sub-code string, and only the first match is
            // used. With no match, the row's balance is left as created.
            var currentBalance = currentBalances.FirstOrDefault(b => b.AccountCode == account.AccountCode &&
                                                                      b.AccountSubCode == account.AccountSubCode);
            if (currentBalance != null)
            {
                row.CurrentBalance = GetPeriodBalance(currentBalance, account.IsBalanceSheet) * multiplier;
            }
            var comparativeBalance = comparativeBalances.FirstOrDefault(b => b.AccountCode == account.AccountCode &&
                                                                             b.AccountSubCode == account.AccountSubCode);
            if (comparativeBalance != null)
            {
                row.ComparativeBalance = GetPeriodBalance(comparativeBalance, account.IsBalanceSheet) * multiplier;
            }
            return row;
        }


        //For Balance Sheet Accounts we need to get the Closing balances of comparative Period
        //For P&L we need only the period balances
        private decimal GetPeriodBalance(Balance balance, bool balanceSheet = true)
        {
            decimal balanceValue = balanceSheet ? balance.OpeningValue : 0; //start with the opening value for balance sheet accounts, or zero for P&L accounts
            // Balance-sheet accounts sum periods 1 to EndPeriod on top of the opening value, while
            // P&L accounts sum only StartPeriod to EndPeriod. For example, StartPeriod 4 and
            // EndPeriod 6 sum periods 4 to 6 for P&L, but opening plus periods 1 to 6 for balance
            // sheet.
            for (int i = balanceSheet ? 1 : StartPeriod; i <= EndPeriod; i++)
            {
                // NonPublic is required because the period properties are internal. A period
                // number above 13 finds no property and adds nothing.
                var propInfo = typeof(Balance).GetProperty("PTDValuePeriod" + i,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (propInfo != null)
                {
                    if (propInfo.GetValue(balance) is decimal value)
                    {
                        balanceValue += value;
                    }
                }
            }
            // The same flag applies to comparative balances, so both years include their
            // adjustment only when the current range ends on the year end.
            if (IncludeYearEndAdj)
            {
                balanceValue += balance.YearEndAdjustmentValue;
            }
            return balanceValue;
        }


        //for balance sheet level 2 totals. 
        private void PruneSubAccounts(Account account, PelvetroTrialBalanceRow row)
        {
            // HideAssetSubAccounts folds sub-accounts only for level-2 rows with codes 730 to 779.
            // HideAllSubAccounts folds them for every level-2 row that has children.
            if (_xpaImportMode == XpaImportMode.HideAssetSubAccounts)
            {
                // Folding makes the parent a plain row whose balances are the sums of its
                // children, replacing its own figures. Because IsHeader is cleared, GetFinalRows
                // never walks the ChildRows that are set to null here.
                if (row.Level == 2 && account.AccountCode >= 730 && account.AccountCode <= 779 && row.ChildRows.Any())
                {
                    //if we are dealing with an account, which will have several (10 - 90) fake subaccounts and the user wants all sub accounts, we need to loop through and remove them
                    //Pelvetro has a habit of putting random txns from various accounts in here, and we don't want to show this - we need to prune
                    row.IsHeader = false;
                    row.CurrentBalance = row.ChildRows.Sum(c => c.CurrentBalance);
                    row.ComparativeBalance = row.ChildRows.Sum(c => c.ComparativeBalance);
                    row.ChildRows = null;
                }
            }
            else if (_xpaImportMode == XpaImportMode.HideAllSubAccounts)
            {
                // The same folding as above, but for every level-2 row with children, whatever its
                // code.
                if (row.Level == 2 && row.ChildRows.Any())
                {
                    row.IsHeader = false;
                    row.CurrentBalance = row.ChildRows.Sum(c => c.CurrentBalance);
                    row.ComparativeBalance = row.ChildRows.Sum(c => c.ComparativeBalance);
                    row.ChildRows = null;
                }
            }
        }

        /// <summary>
        /// New header rows are built on each call, and their order fixes the section order of the
        /// output.
        /// </summary>
        private List<PelvetroTrialBalanceRow> GetHeaders() => new List<PelvetroTrialBalanceRow>
        {
            PelvetroTrialBalanceRow.CreateForHeader("A", "Assets"),
            PelvetroTrialBalanceRow.CreateForHeader("L", "Liabilities"),
            PelvetroTrialBalanceRow.CreateForHeader("C", "Equity"),
            PelvetroTrialBalanceRow.CreateForHeader("R", "Revenue"),
            PelvetroTrialBalanceRow.CreateForHeader("E", "Expenses"),

        };
        private Year GetYear(DateTime startDate, DateTime endDate)
        {
            // The year is chosen by the end date. The start date must then fall on or after that
            // year's start, so a range spanning two years is rejected.
            var year = _service.GetYears().FirstOrDefault(y => y.IsInYear(endDate));
            if (year == null)
            {
                throw new ArgumentException("XPA does not contain data for these dates.");
            }
            if (year.StartDate > startDate)
            {
                throw new ArgumentException("The dates fall across multiple years in XPA.");
            }
            return year;
        }
        private void SetPeriods(Year year, DateTime startDate, DateTime endDate)
        {
            // Periods are matched on exact dates: the start must equal some period's start and the
            // end some period's end. Period Ids are then used directly as the N in
            // PTDValuePeriodN, so a range from the start of period 4 to the end of period 6 sets
            // StartPeriod 4 and EndPeriod 6.
            if (startDate > endDate) throw new ArgumentException("End date must come after start date");
            // Set only when the range ends on the year end, so GetPeriodBalance adds the adjustment.
            IncludeYearEndAdj = year.EndDate == endDate;
            var period = year.Periods.FirstOrDefault(p => p.StartDate == startDate);
            if (period == null)
            {
                throw new ArgumentException("Unable to find a valid period in XPA starting on " +
                                            startDate.ToShortDateString());
            }
            var endPeriod = year.Periods.FirstOrDefault(p => p.EndDate == endDate);
            if (endPeriod == null)
            {
                throw new ArgumentException("Unable to find a valid period in XPA ending on " +
                                            endDate.ToShortDateString());
            }
            StartPeriod = period.Id;
            EndPeriod = endPeriod.Id;
        }
        //flattens to child rows to a single list of rows, which Pelvetro uses
        private IEnumerable<PelvetroTrialBalanceRow> GetFinalRows(PelvetroTrialBalanceRow parent)
        {
            // Emits rows depth-first: each header, then its descendants, then a total row for it.
            // Non-header rows emit only themselves, so the children of a folded row are never
            // emitted.
            yield return parent;
            if (parent.IsHeader)
            {
                foreach (var child in parent.ChildRows)
                {
                    foreach (var row in GetFinalRows(child))
                    {
                        yield return row;
                    }
                }

                yield return PelvetroTrialBalanceRow.CreateTotalRow(parent);
            }
        }

        /// <summary>
        /// Written by SetPeriods and read by GetPeriodBalance; values from an earlier Handle call
        /// persist until they are overwritten.
        /// </summary>
        private int StartPeriod { get; set; }
        private int EndPeriod { get; set; }
        private bool IncludeYearEndAdj { get; set; }

    }
}
