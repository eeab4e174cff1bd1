/*
 * Checks the trial balance read from a Pelvetro ledger file across whole-year and part-year
 * ranges, each import mode and dates that miss the periods. Every test goes through TrialBalance,
 * which builds a new PelvetroService on PelvetroLedger.Path, so no state carries between tests.
 * Row picks one account out of the returned rows by id. The expected figures follow from that
 * ledger's contents, this year against the comparative year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.PelvetroServices;
using Workpapers.Next.PelvetroServices.Model;
using Xunit;

namespace Workpapers.Tests.Pelvetro
{
    public class TrialBalanceTests
    {
        /// <summary>
        /// The ledger's year runs 1 July to 30 June, and the full-year tests pass exactly these
        /// bounds so that the range ends on the year end.
        /// </summary>
        private static readonly DateTime YearStart = new DateTime(2021, 7, 1);
        private static readonly DateTime YearEnd = new DateTime(2022, 6, 30);

        /// <summary>
        /// ToList materialises the rows so that Row and the ordering checks can enumerate them more
        /// than once; by default every sub-account is shown.
        /// </summary>
        private static List<PelvetroTrialBalanceRow> TrialBalance(DateTime start, DateTime end, XpaImportMode mode = XpaImportMode.ShowAllSubAccounts)
        {
            return new PelvetroService(PelvetroLedger.Path).GetTrialBalance(start, end, mode).ToList();
        }

        /// <summary>
        /// Single fails the test if the id is missing or appears twice, so each lookup also checks
        /// that the account has exactly one row.
        /// </summary>
        private static PelvetroTrialBalanceRow Row(IEnumerable<PelvetroTrialBalanceRow> rows, string id) => rows.Single(r => r.Id == id);

        [Fact]
        public void FullYear_FlipsCreditClassesAndAddsYearEndAdjustment()
        {
            var rows = TrialBalance(YearStart, YearEnd);

            // Liabilities, capital and revenue are held as credits and shown positive.
            Assert.Equal(250m, Row(rows, "880").CurrentBalance);
            Assert.Equal(1000m, Row(rows, "500").CurrentBalance);
            // Revenue 400 + 600 + 500 and the year-end adjustment of 200; cash closes at 1340 + 10.
            Assert.Equal(1700m, Row(rows, "100").CurrentBalance);
            Assert.Equal(1350m, Row(rows, "650").CurrentBalance);
            Assert.Equal(600m, Row(rows, "240").CurrentBalance);
            // Comparatives are the prior year's figures for the same periods.
            Assert.Equal(1500m, Row(rows, "100").ComparativeBalance);
            Assert.Equal(1300m, Row(rows, "650").ComparativeBalance);
            Assert.Equal(200m, Row(rows, "880").ComparativeBalance);
        }

        [Fact]
        public void PartYear_BalanceSheetRunsFromOpeningWhileProfitAndLossSumsOnlyTheRange()
        {
            // Periods 4 to 6, not ending on the year end, so no year-end adjustment.
            var rows = TrialBalance(new DateTime(2021, 10, 1), new DateTime(2021, 12, 31));

            // Cash is a balance-sheet account, so its balance runs from the opening balance to 31
            // December rather than summing only October to December.
            Assert.Equal(1320m, Row(rows, "650").CurrentBalance);
            Assert.Equal(1100m, Row(rows, "650").ComparativeBalance);
            // Revenue and wages are profit-and-loss accounts and cover only October to December,
            // in both the current and the comparative year.
            Assert.Equal(600m, Row(rows, "100").CurrentBalance);
            Assert.Equal(300m, Row(rows, "100").ComparativeBalance);
            Assert.Equal(300m, Row(rows, "240").CurrentBalance);
            Assert.Equal(50m, Row(rows, "240").ComparativeBalance);
        }

        [Theory]
        [InlineData(XpaImportMode.ShowAllSubAccounts, "A 650 750 750/10 750/20 750Total 800 800/01 800Total ATotal")]
        [InlineData(XpaImportMode.HideAssetSubAccounts, "A 650 750 800 800/01 800Total ATotal")]
        [InlineData(XpaImportMode.HideAllSubAccounts, "A 650 750 800 ATotal")]
        public void ImportMode_FoldsSubAccountsIntoTheirParent(XpaImportMode mode, string assetIds)
        {
            var rows = TrialBalance(YearStart, YearEnd, mode);

            var liabilitiesAndAfter = " L 880 LTotal C 500 CTotal R 100 RTotal E 240 ETotal NetProfit";
            // Rent has no balance in either year, so its row is dropped; sort orders run on unbroken.
            Assert.Equal(assetIds + liabilitiesAndAfter, string.Join(" ", rows.Select(r => r.Id)));
            // Sort orders count up 1, 2, 3 with no gaps, even where rows were dropped or folded
            // away.
            Assert.Equal(Enumerable.Range(1, rows.Count), rows.Select(r => r.SortOrder));
            Assert.Equal(2280m, Row(rows, "ATotal").CurrentBalance);
            Assert.Equal(2150m, Row(rows, "ATotal").ComparativeBalance);
            // With any sub-accounts hidden, 750 takes the balances of 750/10 and 750/20, has no
            // 750Total row and carries the Line_2 format.
            if (mode != XpaImportMode.ShowAllSubAccounts)
            {
                Assert.Equal("Line_2", Row(rows, "750").Format);
                Assert.Equal(430m, Row(rows, "750").CurrentBalance);
                Assert.Equal(350m, Row(rows, "750").ComparativeBalance);
            }
        }

        [Theory]
        [InlineData("2021-07-01", "2022-06-30", 1100, 950)]
        [InlineData("2021-10-01", "2021-12-31", 300, 250)]
        public void NetProfit_IsRevenueLessExpenses(string start, string end, decimal current, decimal comparative)
        {
            // NetProfit is the final row. Over the full year, 1700 revenue less 600 wages gives
            // 1100. Over October to December, 600 less 300 gives 300, and the comparative 300 less
            // 50 gives 250.
            var netProfit = TrialBalance(DateTime.Parse(start), DateTime.Parse(end)).Last();

            Assert.Equal("NetProfit", netProfit.Id);
            Assert.Equal(current, netProfit.CurrentBalance);
            Assert.Equal(comparative, netProfit.ComparativeBalance);
        }

        [Theory]
        [InlineData("2021-07-02", "2022-06-30", "Unable to find a valid period in XPA starting on")]
        [InlineData("2021-07-01", "2022-06-29", "Unable to find a valid period in XPA ending on")]
        [InlineData("2021-06-01", "2021-12-31", "The dates fall across multiple years in XPA.")]
        [InlineData("2022-07-01", "2022-07-31", "XPA does not contain data for these dates.")]
        [InlineData("2021-12-01", "2021-11-30", "End date must come after start date")]
        public void DatesOffThePeriods_AreRejected(string start, string end, string message)
        {
            // Each bad range throws. The cases are a start or an end off a period boundary, a
            // range across two years, a range with no data, and an end before the start. Only the
            // opening of each message is compared.
            var error = Assert.Throws<ArgumentException>(() => TrialBalance(DateTime.Parse(start), DateTime.Parse(end)));

            Assert.StartsWith(message, error.Message);
        }
    }
}
