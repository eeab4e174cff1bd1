/*
 * Tests how the add-in handles accounting sources, each against the shared SourcesServer fixture.
 * Covered are a trial balance refresh of the Index sheet, the connections offered for each
 * document type, the period the file-sources panel settles on, the financial-year date helpers and
 * an import command run through CommandRunner. A test builds a workbook with _fx.Open, optionally
 * filling named cells or Index rows in its callback before Excel opens the file. It then drives
 * the add-in inside _fx.Run, so posted continuations are pumped and message boxes are closed, and
 * asserts on what it reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Import;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.TrialBalanceImport;
using Workpapers.Next.Views.FileSources;
using Workpapers.Tests.Pelvetro;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Sources
{
    [Collection("Sources")]
    public class SourceRulesTests : IClassFixture<SourcesServer>
    {
        /// <summary>
        /// One instance per test class, created by xUnit before the first test and disposed after
        /// the last, so every test here shares the signed-in server and the Excel instance with the
        /// add-in loaded.
        /// </summary>
        private readonly SourcesServer _fx;

        public SourceRulesTests(SourcesServer fx)
        {
            _fx = fx;
        }

        /// <summary>
        /// Builds a level-2 Line_2 row in the Accounts section as import input; only the id, sort
        /// order, name and the two balances vary between calls.
        /// </summary>
        private static TrialBalanceRow Row(string id, int sortOrder, string name, decimal current, decimal comparative) =>
            new TrialBalanceRow { Id = id, SortOrder = sortOrder, Level = 2, Format = "Line_2", Section = "Accounts", AccountName = name, CurrentBalance = current, ComparativeBalance = comparative };

        // A refresh rewrites the account rows: an account's notes, flag and collapsed state follow
        // its SortId, accounts no longer sent go, workpaper rows (level 100) stay under their
        // account and are hidden while it is collapsed.
        [Fact]
        public void TrialBalanceImport_KeepsNotesFlagsAndCollapsedGroupsBySortId()
        {
            var workbook = _fx.Open("Connected_Workpaper", book =>
            {
                var index = book.Worksheet("Index");
                // Shifts the "End" cell from A6 down to A10, leaving rows 5 to 8 for the four rows
                // written below, between the format row and End.
                index.Row(6).InsertRowsAbove(4);
                object[][] rows =
                {
                    new object[] { "650", 1, 2, "Line_2", "Cash (old name)", 1, false, "Agreed to bank statement", "Red" },
                    new object[] { "650", 1, 100, "Workpaper", "Bank reconciliation", null, null, null, null },
                    new object[] { "100", 2, 2, "Line_2", "Sales", 5, true, "See invoices", null },
                    new object[] { "999", 3, 2, "Line_2", "Closed account", 7, true, "Gone next year", "Blue" }
                };
                for (var r = 0; r < rows.Length; r++)
                {
                    // Index column numbers for each value of a row, by the headers Open writes:
                    // SortId, SortOrder, Level, Formatting, AccountName, Balance, Expanded, Notes,
                    // Flag. For example, the Sales row puts true in Expanded (13) and "See
                    // invoices" in Notes (14).
                    var columns = new[] { 2, 3, 4, 5, 8, 9, 13, 14, 15 };
                    for (var c = 0; c < columns.Length; c++)
                    {
                        // Null entries leave the cell blank, so the workpaper row carries no
                        // balance, expanded state, notes or flag of its own.
                        if (rows[r][c] != null)
                        {
                            index.Cell(5 + r, columns[c]).Value = XLCellValue.FromObject(rows[r][c]);
                        }
                    }
                }
            });

            _fx.Run(() =>
            {
                // Sent in a different order from the sheet (100, 650, 880). 650 arrives renamed,
                // 880 is new and 999 is not sent, so each rule in the test comment is exercised at
                // once.
                new TrialBalanceImport().ImportTrialBalance(workbook, new List<ITrialBalanceRow>
                {
                    Row("100", 2, "Sales", -1320, -1000), Row("650", 1, "Cash at Bank", 600, 1000), Row("880", 3, "Trade Creditors", -300, 0)
                });
                // The import is synchronous; returning a finished task lets Run pump once and
                // check completion.
                return System.Threading.Tasks.Task.CompletedTask;
            });

            var rowsAfter = AddinSteps.ReadIndex(workbook);
            // Order follows the SortOrder values 1, 2, 3 rather than the order of the input list.
            // The account name comes from the import ("Cash at Bank"), and the workpaper row stays
            // directly under 650.
            Assert.Equal(new[] { "650 Cash at Bank", "650 Bank reconciliation", "100 Sales", "880 Trade Creditors" }, rowsAfter.Select(r => r.SortId + " " + r.AccountName));
            // Empty cells and nulls are folded to null so a blank note compares equal whichever
            // way it reads back.
            Assert.Equal(new[] { "Agreed to bank statement", null, "See invoices", null }, rowsAfter.Select(r => string.IsNullOrEmpty(r.Notes) ? null : r.Notes));
            Assert.Equal(new[] { "Red", null, null, null }, rowsAfter.Select(r => string.IsNullOrEmpty(r.Flag) ? null : r.Flag));
            // Only the workpaper row is hidden, because its account 650 had Expanded false; Sales
            // had true, and the new 880 has no children.
            Assert.Equal(new[] { false, true, false, false }, rowsAfter.Select(r => r.Hidden));
            // Level is read back as text, hence "2". The balances are the CurrentBalance values
            // 600, -1320 and -300, not the comparatives.
            Assert.Equal(new[] { 600m, -1320m, -300m }, rowsAfter.Where(r => r.Level == "2").Select(r => r.Balance));
            var index = SheetUtils.GetSheetFromName(workbook, "Index");
            // Column 10 is the Comparatives header.
            Assert.True((bool)((Excel.Range)index.Columns[10]).EntireColumn.Hidden, "Comparatives are hidden unless asked for.");
            Assert.Contains(SheetUtils.GetSheetNames(workbook, true), s => s.Name.StartsWith("TBBackup_"));
        }

        // The sources offered follow the product: BGL only for SMSF workpapers.
        [Theory]
        [InlineData("Connected_Workpaper", "Class|MYOB AccountRight|MYOB Essentials|Xero|QuickBooks Online|Pelvetro APS|Excel|Active Ledger & Reporting")]
        [InlineData("Connected_SMSF_Workpaper", "Class|Excel|BGL Simple Fund 360")]
        public void SourcesOffered_FollowTheProduct(string documentType, string names)
        {
            var workbook = _fx.Open(documentType);

            // Joined with "|", so both the set of names and their order must match.
            Assert.Equal(names, string.Join("|", ConnectionService.GetAvailableConnectionServicesForActiveWorkbook(workbook).Select(s => s.Name)));
        }

        // The panel's period for a ledger that keeps its own years: dates inside the workbook's
        // year are kept, others snap to that year's first and last period, and a workbook year
        // the ledger lacks is reported.
        [Theory]
        [InlineData(null, "2022-06-30", "2021-07-01", "2022-06-30", null)]
        [InlineData("2021-10-01", "2021-12-31", "2021-10-01", "2021-12-31", null)]
        [InlineData(null, "2024-06-30", null, null, "The Workpaper year does not match any years in the provided file.")]
        public void PeriodDates_FromTheLedgersYears(string start, string end, string expectedStart, string expectedEnd, string error)
        {
            var workbook = _fx.Open("Pelvetro_Workpaper", book =>
            {
                SourceJobsTests.Set(book, "Cl_FileId", PelvetroLedger.Path);
                SourceJobsTests.Set(book, "Cl_Software", "Pelvetro APS");
                // PeriodEndDate is always set; PeriodStartDate only when the case gives one, so
                // the first and third cases leave it empty.
                SourceJobsTests.Set(book, "PeriodEndDate", DateTime.Parse(end));
                if (start != null)
                {
                    SourceJobsTests.Set(book, "PeriodStartDate", DateTime.Parse(start));
                }
            });

            FileSourcesViewModel panel = null;
            _fx.Run(async () =>
            {
                // Created inside Run so its loading continuations run on the pumped
                // synchronization context.
                panel = new FileSourcesViewModel();
                // Waits for loading to end with either a year chosen or an error; without the
                // second condition the check could pass before the panel has decided.
                await SourceJobsTests.Until(() => !panel.IsLoading && (panel.Year != null || panel.ErrorMessage != null));
            });

            Assert.Equal(error, panel.ErrorMessage);
            // Checked even when an error is expected, so the file is selected before the year is
            // matched.
            Assert.Equal("Harbour Street Trading Pty Ltd", panel.SelectedAccountingFile.FileName);
            if (error == null)
            {
                // Case one: only 2022-06-30 is given, so the period snaps to 2021-07-01 to
                // 2022-06-30. Case two: a quarter inside that year is kept as given.
                Assert.Equal(new[] { DateTime.Parse(expectedStart), DateTime.Parse(expectedEnd) }, new[] { panel.StartDate, panel.EndDate });
            }
        }

        // The financial year turns on 1 July: a July date's previous year ended the 30 June before.
        [Fact]
        public void PreviousFinancialYear_TurnsOnTheFirstOfJuly()
        {
            // 15 July 2024 falls after 1 July, so the previous year ended 30 June 2024 and began 1
            // July 2023.
            Assert.Equal(new DateTime(2024, 6, 30), new DateTime(2024, 7, 15).PreviousFinancialYearEnd());
            Assert.Equal(new DateTime(2023, 7, 1), new DateTime(2024, 7, 15).PreviousFinancialYearStart());
        }

        // Active Ledger & Reporting imports ask for the workbook's dataset, whose lines alone make
        // the figures.
        [Fact]
        public void ActiveLedgerImports_GoByTheWorkbooksDataset()
        {
            var fileId = Guid.NewGuid();
            // Separate random ids for the current and prior datasets, both handed to the ledger
            // file, so only the id stored in the workbook can decide which lines are used.
            var (current, prior) = (Guid.NewGuid(), Guid.NewGuid());
            // Stored under the connection folder as fileId.json, where the server reads accounting
            // files.
            _fx.WriteFile("melrivex", fileId.ToString(), SourceJobsTests.CirrusFile(current, prior));
            var workbook = _fx.Open("Connected_Workpaper", book =>
            {
                SourceJobsTests.Set(book, "Cl_Software", "Active Ledger & Reporting");
                SourceJobsTests.Set(book, "Cl_FileId", fileId.ToString());
                // Only the current dataset id is stored; Cl_ComparativeDatasetId stays empty.
                SourceJobsTests.Set(book, "Cl_DatasetId", current.ToString());
                SourceJobsTests.Set(book, "PeriodEndDate", new DateTime(2026, 6, 30));
            });
            var sheet = SourceJobsTests.AddSheet(workbook, "Debtors", "Total", "B1", "Balances_Detail", "A3:A4");
            // The template's Commands text is what RunImportCommands matches the requested
            // ImportDebtors against.
            var selection = new WorkpaperSelectionResult
            {
                TemplateDetailedWorkpaper = new WorkpaperTemplateDetailed { Commands = "ImportDebtors" },
                WorkpaperRecord = new WorkpaperRecord()
            };

            _fx.Run(() => new CommandRunner(SheetUtils.GetSheetFromName(workbook, "Index"), sheet, AppState.GetWorkbookConfig(workbook))
                .RunImportCommands(selection, new List<string> { "ImportDebtors" }));

            // Row 1, column 2 is B1, the cell named "Total" on the added sheet.
            Assert.Equal(150d, SourceJobsTests.Cell(sheet, 1, 2));
            Assert.Equal("Alpha Pty Ltd", SourceJobsTests.Cell(sheet, 3, 1));
        }
    }
}
