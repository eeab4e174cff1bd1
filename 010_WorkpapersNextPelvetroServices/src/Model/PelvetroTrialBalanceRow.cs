/*
 * Represents one row of a hierarchical trial balance, which can be a header, an account line, a
 * sub account line or a total row, linked by ParentId and ChildRows. Header rows report totals by
 * recursively summing their children, so the totals reflect whatever children are attached when
 * they are read. Internal factories build rows from chart groups and accounts, copy a row's totals
 * into a separate total row, and derive net profit from the rows with ids R and E. Format combines
 * the row kind and level into a style key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.PelvetroServices.Model
{
    public class PelvetroTrialBalanceRow : ITrialBalanceRow
    {
        #region Interface Property Implementation

        public string Id { get; set; }

        public int SortOrder { get; set; }

        public int Level { get; set; }

        public string Format
        {
            get
            {
                // Total takes precedence over Header, so a row flagged as both gets Total_, and a
                // level 2 header gives Header_2.
                if (IsTotal)
                {
                    return "Total_" + Level.ToString();
                }
                else if (IsHeader)
                {
                    return "Header_" + Level.ToString();
                }
                else
                {
                    return "Line_" + Level.ToString();
                }
            }
        }

        public string Section { get; set; }

        public string AccountName { get; set; }

        public decimal CurrentBalance { get; set; }

        public decimal CurrentTotal
        {
            get
            {
                // For a header the row's own CurrentBalance is ignored: children of 100 and -40
                // give 60, and nested headers sum their own children in turn.
                if (IsHeader && ChildRows != null)
                {
                    return ChildRows.Sum(r => r.CurrentTotal);
                }
                else
                {
                    return CurrentBalance;
                }
            }
        }

        public decimal ComparativeBalance { get; set; }
        public decimal ComparativeTotal
        {
            get
            {
                if (IsHeader && ChildRows != null)
                {
                    return ChildRows.Sum(r => r.ComparativeTotal);
                }
                else
                {
                    return ComparativeBalance;
                }
            }
        }

        public string Commands { get; set; }

        #endregion

        #region Helper Properties

        public string ParentId { get; set; }
        public bool IsHeader { get; set; }
        public bool IsTotal { get; set; }

        private List<PelvetroTrialBalanceRow> _childRows;
        public List<PelvetroTrialBalanceRow> ChildRows
        {
            get
            {
                // The list is created lazily so callers can add children without a null check, and
                // the getter never returns null.
                if (_childRows == null)
                {
                    _childRows = new List<PelvetroTrialBalanceRow>();
                }
                return _childRows;
            }
            set { _childRows = value; }
        }

        public bool HasBalance
        {
            get
            {
                // This is true when the row's own totals are non-zero or any descendant has a
                // balance, so a header whose children cancel to zero still counts when a child is
                // non-zero.
                if (CurrentTotal != 0 || ComparativeTotal != 0)
                {
                    return true;
                }
                else if(ChildRows != null)
                {
                    return ChildRows.Any(r => r.HasBalance);
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region Factory Methods : Internal

        /// <summary>
        /// Header rows sit at level 1 and take their section from the minor chart code through
        /// GetSection.
        /// </summary>
        internal static PelvetroTrialBalanceRow CreateForHeader(string minorChart, string name)
        {
            var row = new PelvetroTrialBalanceRow()
            {
                Id = minorChart,
                Level = 1,
                IsHeader = true,
                Section = GetSection(minorChart),
                AccountName = name,
            };
            return row;
        }

        /// <summary>
        /// Create a section account trial balance row from pelvetro account
        /// </summary>
        internal static PelvetroTrialBalanceRow CreateForAccount(string section, Account account)
        {
            if (account == null)
            {
                return null;
            }

            // Sub accounts (type S) sit at level 3 under their parent account code. Other accounts
            // sit at level 2 under their class, and type C becomes a header. A title Cash with
            // code 100 is shown as Cash (100).
            var row = new PelvetroTrialBalanceRow
            {
                Id = account.FullAccountCode,
                AccountName = account.AccountTitle + (!string.IsNullOrWhiteSpace(account.FullAccountCode) ? " (" + account.FullAccountCode + ")" : string.Empty),
                Level = account.AccountType == "S" ? 3 : 2,
                IsHeader = account.AccountType == "C",
                Section = section,
                ParentId = account.AccountType == "S" ? account.AccountCode.ToString() : account.Class,
            };

            return row;
        }

        /// <summary>
        /// The totals are copied at call time, so this must run after all children are attached.
        /// The id gains the suffix Total, so A becomes ATotal, and ParentId points back to the row.
        /// </summary>
        internal static PelvetroTrialBalanceRow CreateTotalRow(PelvetroTrialBalanceRow row)
        {
            return new PelvetroTrialBalanceRow()
            {
                Id = row.Id + "Total",
                Section = row.Section,
                AccountName = "Total " + row.AccountName,
                CurrentBalance = row.CurrentTotal,
                ComparativeBalance = row.ComparativeTotal,
                ParentId = row.Id,
                Level = row.Level,
                IsTotal = true,
            };
        }

        internal static PelvetroTrialBalanceRow CreateNetProfitRow(List<PelvetroTrialBalanceRow> list)
        {
            // First throws InvalidOperationException when the list has no row with id R or E. Net
            // profit is R minus E, so 500 revenue and 300 expense give 200.
            var revenue = list.First(r => r.Id == "R");
            var expense = list.First(r => r.Id == "E");
            return new PelvetroTrialBalanceRow()
            {
                Id = "NetProfit",
                AccountName = "Net Profit",
                Level = 1,
                ParentId = null,
                IsTotal = true,
                CurrentBalance = revenue.CurrentTotal - expense.CurrentTotal,
                ComparativeBalance = revenue.ComparativeTotal - expense.ComparativeTotal
            };
        }

        #endregion

        #region Helper Methods : Private

        /// <summary>
        /// Get the section that the minor chart belongs to.
        /// </summary>
        private static string GetSection(string minorChart)
        {
            // Codes outside the five listed map to the placeholder section _.
            switch (minorChart)
            {
                case "A":
                    return "B";
                case "L":
                    return "C";
                case "C":
                    return "D";
                case "R":
                    return "E";
                case "E":
                    return "F";
                default:
                    return "_";
            }
        }
        #endregion

        public override string ToString()
        {
            return String.Format("|| {0} || {1} {2} || {3} || {4} ||", this.Level, this.Id, this.AccountName, this.CurrentBalance, this.ComparativeBalance);
        }

    }
}
