using System;
using System.Linq;
using Workpapers.Next.PelvetroServices;
using Xunit;

namespace Workpapers.Tests.Pelvetro
{
    public class LedgerTests
    {
        private static string Ledger(string accountId, string start, string end)
        {
            var rows = new PelvetroService(PelvetroLedger.Path).GetLedgers(accountId, DateTime.Parse(start), DateTime.Parse(end));
            return string.Join("|", rows.Select(r => $"{r.Date:yyyy-MM-dd} {r.Description} {r.Balance:0}"));
        }

        [Fact]
        public void Entries_LeaveOutFlaggedAndOutOfRangeRows()
        {
            // The audit, delete and unposted entries, and those a day either side of the year, are
            // left out; both end dates are in.
            Assert.Equal("2021-07-01 650 Opening Balance 1300|2021-07-01 Customer receipt 50|2021-12-10 Bank fees -30|2022-06-30 Interest 20",
                Ledger("650", "2021-07-01", "2022-06-30"));
        }

        [Fact]
        public void OpeningBalances_SkipZeroSubAccountsAndTheParentTotal()
        {
            // In year 1 Alpha opens at 0 and has no opening row; the parent's own balance row is
            // never shown beside its sub-accounts'.
            Assert.Equal("2020-07-01 750/20 Opening Balance 50", Ledger("750", "2020-07-01", "2021-06-30"));
        }

        [Fact]
        public void ProfitAndLossAccount_HasNoOpeningRows()
        {
            Assert.Equal("2021-07-20 Sales July -400", Ledger("100", "2021-07-01", "2022-06-30"));
        }

        [Theory]
        [InlineData("650", "2021-06-01", "2021-12-31", "The dates fall across multiple years in XPA.")]
        [InlineData("651", "2021-07-01", "2022-06-30", "Unable to find Account Code of 651")]
        [InlineData("65", "2021-07-01", "2022-06-30", "Unable to query accounts for this account number.")]
        [InlineData("Total", "2021-07-01", "2022-06-30", "Unable to query accounts for empty account id.")]
        public void BadAccountOrDates_AreRejected(string accountId, string start, string end, string message)
        {
            var error = Assert.ThrowsAny<Exception>(() => Ledger(accountId, start, end));

            Assert.Equal(message, error.Message);
        }
    }
}
