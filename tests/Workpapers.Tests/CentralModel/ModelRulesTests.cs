/*
 * Unit tests for the central model's value types. They cover how debtor and creditor balances file
 * an amount into one of four age bands, how each wages type and BAS turns an end date into a month
 * of its own year, and how Money parses, sums and prints. They also cover how Address lays itself
 * out, how the BAS withholding labels add up, and when wages count as empty. Each test builds its
 * objects inline and shares no state, except that the two Money tests swap the thread's culture
 * and put it back in a finally block.
 */
using System;
using System.Globalization;
using System.Threading;
using Workpapers.Central.Model.Common;
using Workpapers.Central.Model.Creditors;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.GST;
using Workpapers.Central.Model.Payroll;
using Xunit;

namespace Workpapers.Tests.CentralModel
{
    public class ModelRulesTests
    {
        /// <summary>
        /// Lists the four age bands from youngest to oldest, so the theory's band index picks one;
        /// a band that was never added to reads as null here.
        /// </summary>
        private static Money[] Bands(DebtorBalance b) => new[] { b.Band30Days, b.Band60Days, b.Band90Days, b.Band90PlusDays };

        /// <summary>
        /// Uses the same order for creditors, so one loop checks both balance types against the
        /// same band index.
        /// </summary>
        private static Money[] Bands(CreditorBalance b) => new[] { b.Band30Days, b.Band60Days, b.Band90Days, b.Band90PlusDays };

        [Theory]
        [InlineData(-5, 0)]
        [InlineData(30, 0)]
        [InlineData(31, 1)]
        [InlineData(60, 1)]
        [InlineData(61, 2)]
        [InlineData(90, 2)]
        [InlineData(91, 3)]
        public void AddMoney_PutsTheAmountInOneAgeBand(int ageDays, int band)
        {
            var debtor = new DebtorBalance();
            var creditor = new CreditorBalance();
            // Money takes a current-year value and a prior-year value; only the current value, 10,
            // is checked in this test.
            debtor.AddMoney(new Money(10M, 4M), ageDays);
            creditor.AddMoney(new Money(10M, 4M), ageDays);

            foreach (var bands in new[] { Bands(debtor), Bands(creditor) })
            {
                for (var i = 0; i < 4; i++)
                {
                    // Only the chosen band holds 10. Band boundaries are inclusive at the top: 30
                    // days stays in band 0 and 31 moves to band 1, and likewise at 60 and 90. A
                    // negative age also lands in band 0.
                    Assert.Equal(i == band ? 10M : (decimal?)null, bands[i]?.Value);
                }
            }
            Assert.Equal(10M, debtor.Balance.Value);
            Assert.Equal(10M, creditor.Balance.Value);
        }

        [Fact]
        public void AddMoney_KeepsBalanceEqualToTheBands()
        {
            var debtor = new DebtorBalance();
            var first = new Money(100M, 50M);
            // The amounts aged 10 and 20 days both fall in the 30-day band, giving 100 + 20 = 120
            // current and 50 + 5 = 55 prior. The amount aged 120 days alone fills the 90-plus
            // band. The balance adds all three: 127 current and 56 prior.
            debtor.AddMoney(first, 10);
            debtor.AddMoney(new Money(20M, 5M), 20);
            debtor.AddMoney(new Money(7M, 1M), 120);

            Assert.Equal(127M, debtor.Balance.Value);
            Assert.Equal(56M, debtor.Balance.PriorYearValue);
            Assert.Equal(120M, debtor.Band30Days.Value);
            Assert.Equal(55M, debtor.Band30Days.PriorYearValue);
            Assert.Equal(7M, debtor.Band90PlusDays.Value);
            // The Money handed to AddMoney keeps its own value of 100, so the band totals are not
            // summed into that instance.
            Assert.Equal(100M, first.Value);
        }

        [Theory]
        [InlineData("AU", 2024, 7, 1, 1)]
        [InlineData("AU", 2024, 6, 30, 12)]
        [InlineData("AU", 2024, 1, 31, 7)]
        [InlineData("NZ", 2024, 4, 30, 1)]
        [InlineData("NZ", 2024, 3, 31, 12)]
        [InlineData("FJ", 2024, 8, 31, 1)]
        [InlineData("FJ", 2024, 7, 31, 12)]
        [InlineData("PNG", 2024, 2, 29, 2)]
        [InlineData("UK", 2024, 4, 6, 1)]
        [InlineData("UK", 2024, 5, 3, 1)]
        [InlineData("UK", 2024, 5, 10, 2)]
        [InlineData("UK", 2024, 12, 31, 9)]
        [InlineData("UK", 2024, 1, 3, 9)]
        [InlineData("UK", 2024, 1, 10, 10)]
        [InlineData("UK", 2024, 4, 5, 12)]
        [InlineData("Wages", 2024, 12, 31, 6)]
        [InlineData("BAS", 2024, 3, 31, 9)]
        public void FiscalMonth_FollowsEachCountrysYear(string country, int year, int month, int day, int expected)
        {
            // AU counts July as month 1 and June as 12, NZ starts in April and FJ in August, while
            // PNG, Wages and BAS rows fit a year whose months are numbered as shown. UK rows
            // change month between the 5th and the 6th: 5 April is month 12, 6 April is month 1,
            // and 3 May still counts as month 1.
            var endDate = new DateTime(year, month, day);
            int fiscalMonth;
            switch (country)
            {
                case "AU": fiscalMonth = new AuWages { EndDate = endDate }.FiscalMonth; break;
                case "NZ": fiscalMonth = new NzWages { EndDate = endDate }.FiscalMonth; break;
                case "FJ": fiscalMonth = new FjWages { EndDate = endDate }.FiscalMonth; break;
                case "PNG": fiscalMonth = new PngWages { EndDate = endDate }.FiscalMonth; break;
                case "UK": fiscalMonth = new UkWages { EndDate = endDate }.FiscalMonth; break;
                case "Wages": fiscalMonth = new Wages { EndDate = endDate }.FiscalMonth; break;
                // Any key not matched above, which here is only "BAS", falls to this default
                // branch.
                default: fiscalMonth = new BAS { EndDate = endDate }.FiscalMonth; break;
            }

            Assert.Equal(expected, fiscalMonth);
        }

        [Fact]
        public void Money_ParsesAndSums()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The expected text "1235.00" is written with a dot, so the test pins the invariant
            // culture to keep the result independent of the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // An unparseable string and a null prior year both add as zero: 1234.56 + 0 + 0.44
                // = 1235 current, and 10 + 0 + 2 = 12 prior.
                var sum = new Money("1234.56", "10") + new Money("not a number", null) + new Money(0.44M, 2M);

                Assert.Equal(1235M, sum.Value);
                Assert.Equal(12M, sum.PriorYearValue);
                Assert.Equal("1235.00", sum.GetSimpleValue());

                // SetSimpleValue replaces only the current-year value; the prior year stays at 12.
                sum.SetSimpleValue("-3.5");
                Assert.Equal(-3.5M, sum.Value);
                Assert.Equal(12M, sum.PriorYearValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Money_ToStringIsInvariant()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under a culture that writes decimals with a comma, "12.5" still reads as twelve and
            // a half and prints back with a dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(12.5M, new Money("12.5").Value);
                Assert.Equal("12.5", new Money("12.5").ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Address_LaysOutOnOneLineOrMany()
        {
            // Line2 is empty and State is lower case, so the expected strings show the blank line
            // skipped and the state upper-cased.
            var address = new Address { Line1 = "1 Main St", Line2 = "", Line3 = "Unit 2", Suburb = "Town", State = "nsw", PostCode = "2000", Country = "Australia" };
            var nl = Environment.NewLine;

            Assert.Equal("1 Main St, Unit 2, Town NSW 2000, Australia", address.ToString());
            Assert.Equal("1 Main St" + nl + "Unit 2" + nl + "Town NSW 2000" + nl + "Australia" + nl, address.ToStandardLayoutString());
            // An address with nothing set prints as two spaces in one-line form. With only suburb
            // and postcode, the many-line form keeps two spaces where the state would sit.
            Assert.Equal("  ", new Address().ToString());
            Assert.Equal("Town  2000" + nl, new Address { Suburb = "Town", PostCode = "2000" }.ToStandardLayoutString());
        }

        [Fact]
        public void BAS_W5AndLabel4AddTheWithholdingLabels()
        {
            // W5 is the sum of W1 to W4: 5000 + 1000 + 200 + 50 = 1250, and Label4 is expected to
            // equal it.
            var bas = new BAS { LabelW1 = 5000M, LabelW2 = 1000M, LabelW3 = 200M, LabelW4 = 50M };

            Assert.Equal(1250M, bas.LabelW5);
            Assert.Equal(1250M, bas.Label4);
        }

        [Fact]
        public void IsEmpty_OnlyWhenEveryAmountIsZero()
        {
            Assert.True(new AuWages().IsEmpty());
            // Any non-zero amount, negative included, makes wages non-empty, while setting only a
            // date leaves them empty.
            Assert.False(new AuWages { Super = -1M }.IsEmpty());
            Assert.False(new FjWages { Tax = 1M }.IsEmpty());
            Assert.False(new PngWages { Gross = 1M }.IsEmpty());
            Assert.True(new NzWages { EndDate = DateTime.Today }.IsEmpty());
            Assert.False(new NzWages { Tax = 1M }.IsEmpty());
            Assert.False(new UkWages { Gross = 0.01M }.IsEmpty());
            Assert.False(new Wages { Super = 2M }.IsEmpty());
            Assert.True(new Wages { StartDate = DateTime.Today }.IsEmpty());
        }
    }
}
