/*
 * Runs the ledger runner's Main in process through PelvetroLedger.Run, once per verb, against the
 * SQLite ledger built from the test SQL script. Each test checks the exit code, what reached
 * stderr and the JSON written to the file named after -t. Successful verbs exit 0 and bad
 * arguments exit 1; failures while running exit -1, with a message on stderr and no output file.
 * Each test instance gets its own temp output path, which Dispose deletes; File.Delete does
 * nothing when a failing run never wrote the file.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workpapers.Next.PelvetroServices.DTOs;
using Xunit;

namespace Workpapers.Tests.Pelvetro
{
    /// <summary>
    /// Each verb through the runner's own argument parsing: exit code and the JSON written.
    /// </summary>
    public class RunnerTests : IDisposable
    {
        private readonly string _out = Path.Combine(Path.GetTempPath(), $"runner-{Guid.NewGuid():N}.json");

        public void Dispose()
        {
            File.Delete(_out);
        }

        /// <summary>
        /// Reads the whole output file on every access, so it is only used after a run that exited
        /// 0.
        /// </summary>
        private string Written => File.ReadAllText(_out);

        [Fact]
        public void AccountingFile_WritesFileIdAndOrganisation()
        {
            // -l names the ledger file to open, and the same path comes back as the file id.
            var (exitCode, _) = PelvetroLedger.Run("accounting-file", "-t", _out, "-l", PelvetroLedger.Path);

            Assert.Equal(0, exitCode);
            var file = JObject.Parse(Written);
            Assert.Equal(PelvetroLedger.Path, (string)file["FileId"]);
            Assert.Equal("Harbour Street Trading Pty Ltd", (string)file["FileName"]);
        }

        [Fact]
        public void Years_WritesEachYearWithItsPeriods()
        {
            var (exitCode, _) = PelvetroLedger.Run("years", "-t", _out, "-l", PelvetroLedger.Path);

            Assert.Equal(0, exitCode);
            // Read back as the add-in reads it, periods through the concrete converter.
            var years = JsonConvert.DeserializeObject<Year[]>(Written);
            // Years come back in id order, 1 then 2, and the second is the July-to-June year
            // checked below.
            Assert.Equal(new[] { 1, 2 }, years.Select(y => y.Id));
            var year = years[1];
            Assert.Equal(new DateTime(2021, 7, 1), year.StartDate);
            Assert.Equal(new DateTime(2022, 6, 30), year.EndDate);
            // The thirteenth end date is empty, so the year stops at twelve periods.
            Assert.Equal(12, year.Periods.Count);
            Assert.Equal(new DateTime(2021, 7, 1), year.Periods[0].StartDate);
            // Periods count from July at index 0, so index 8 is March: July, August, September,
            // October, November, December, January, February, March.
            Assert.Equal(new DateTime(2022, 3, 1), year.Periods[8].StartDate);
            Assert.Equal(new DateTime(2022, 3, 31), year.Periods[8].EndDate);
            Assert.Equal(year.EndDate, year.Periods.Last().EndDate);
        }

        [Fact]
        public void ClientDetail_WritesNameAndAbn()
        {
            var (exitCode, _) = PelvetroLedger.Run("client-detail", "-t", _out, "-l", PelvetroLedger.Path);

            Assert.Equal(0, exitCode);
            var detail = JObject.Parse(Written);
            Assert.Equal("Harbour Street Trading Pty Ltd", (string)detail["Name"]);
            Assert.Equal("123 456 789", (string)detail["ABN"]);
        }

        /// <summary>
        /// Each import mode gives a different row count over the 2021-07-01 to 2022-06-30 year: 18
        /// with all sub-accounts hidden, 20 with asset sub-accounts hidden and 23 with all of them
        /// shown.
        /// </summary>
        [Theory]
        [InlineData("HideAssetSubAccounts", 20)]
        [InlineData("HideAllSubAccounts", 18)]
        [InlineData("ShowAllSubAccounts", 23)]
        public void TrialBalance_WritesRowsForEachImportMode(string importMode, int rows)
        {
            var (exitCode, _) = PelvetroLedger.Run("trial-balance", "-t", _out, "-l", PelvetroLedger.Path,
                "-s", "2021-07-01", "-e", "2022-06-30", "-i", importMode);

            Assert.Equal(0, exitCode);
            var written = JArray.Parse(Written);
            Assert.Equal(rows, written.Count);
            // The NetProfit row comes last in every mode, and its current and comparative
            // balances, 1100 and 950, do not change with how sub-accounts are shown.
            var netProfit = written.Last;
            Assert.Equal("NetProfit", (string)netProfit["Id"]);
            Assert.Equal(1100m, (decimal)netProfit["CurrentBalance"]);
            Assert.Equal(950m, (decimal)netProfit["ComparativeBalance"]);
        }

        /// <summary>
        /// Asking for the parent 750 returns the rows of both sub-accounts, 750/10 and 750/20,
        /// while 750/10 alone returns only its own opening balance and invoice.
        /// </summary>
        [Theory]
        [InlineData("750", "750/10 Opening Balance|750/20 Opening Balance|Invoice 1001|Credit note 2001", "750/10")]
        [InlineData("750/10", "750/10 Opening Balance|Invoice 1001", null)]
        public void Ledgers_WritesRowsForAccountWithOrWithoutSubCode(string accountId, string descriptions, string firstAccount)
        {
            var (exitCode, _) = PelvetroLedger.Run("ledgers", "-t", _out, "-l", PelvetroLedger.Path,
                "-s", "2021-07-01", "-e", "2022-06-30", "-a", accountId);

            Assert.Equal(0, exitCode);
            var written = JArray.Parse(Written);
            Assert.Equal(descriptions, string.Join("|", written.Select(r => (string)r["Description"])));
            // Account codes show only when the rows span more than one sub-account.
            Assert.Equal(firstAccount, (string)written[0]["Account"]);
            // The first row's balance is 300 whether the parent or the sub-account is asked for.
            Assert.Equal(300m, (decimal)written[0]["Balance"]);
        }

        /// <summary>
        /// Covers an unknown verb, years with no -l ledger path, and an import mode outside the
        /// three known ones; each is refused with exit code 1.
        /// </summary>
        [Theory]
        [InlineData("no-such-verb -t out.json")]
        [InlineData("years -t out.json")]
        [InlineData("trial-balance -t out.json -l x.xpa -s 2021-07-01 -e 2022-06-30 -i Everything")]
        public void BadArguments_ExitOne(string commandLine)
        {
            // Splitting on spaces is enough here, since none of these arguments contains a space.
            Assert.Equal(1, PelvetroLedger.Run(commandLine.Split(' ')).ExitCode);
        }

        [Fact]
        public void FailingLedgerCall_ExitsMinusOneWithErrorOnStderr()
        {
            // 2021-07-02 is not the first day of any period, so the run fails once the ledger is
            // queried rather than during argument parsing.
            var (exitCode, error) = PelvetroLedger.Run("trial-balance", "-t", _out, "-l", PelvetroLedger.Path,
                "-s", "2021-07-02", "-e", "2022-06-30", "-i", "ShowAllSubAccounts");

            Assert.Equal(-1, exitCode);
            Assert.Contains("Unable to find a valid period in XPA starting on", error);
            // The failure leaves no output file behind.
            Assert.False(File.Exists(_out));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LedgerFile_WithoutComOrWpf_ExitsMinusOneWithErrorOnStderr(bool useXpa)
        {
            // Under Mono the ledger program cannot be activated and the WPF file picker cannot load.
            var args = useXpa ? new[] { "ledger-file", "-t", _out, "-x" } : new[] { "ledger-file", "-t", _out };

            // Both forms of the verb, with and without -x, fail the same way.
            var (exitCode, error) = PelvetroLedger.Run(args);

            Assert.Equal(-1, exitCode);
            Assert.Contains("Failed when executing code.", error);
            // The stderr text names PresentationFramework, the WPF assembly that could not load.
            Assert.Contains("PresentationFramework", error);
            Assert.False(File.Exists(_out));
        }
    }
}
