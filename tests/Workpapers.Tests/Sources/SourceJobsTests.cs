/*
 * Drives the add-in's source connections end to end against the SourcesServer fixture. Each test
 * writes ledger files for a connection and opens a workpaper with its named cells set. It then
 * runs view models, refreshes or import commands. Results are read back from the workbook's names,
 * the Index sheet, the clipboard or a recording browser. Ledger and CirrusFile hold the shared
 * ledgers, LedgerTrialBalance is the trial balance that Ledger yields, UI and async steps run
 * through _fx.Run, and waits on loading use Until or SourcesServer.Pump.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Import;
using Workpapers.Next.Model;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Cirrus;
using Workpapers.Next.Views.Cirrus.Refresh;
using Workpapers.Next.Views.FileSources;
using Workpapers.Next.Views.Ledger;
using Workpapers.Tests.Identity;
using Workpapers.Tests.Pelvetro;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Window = System.Windows.Window;

namespace Workpapers.Tests.Sources
{
    /// <summary>
    /// xUnit runs the classes of the Sources collection one at a time, and the class fixture gives
    /// every test here the same SourcesServer.
    /// </summary>
    [Collection("Sources")]
    public class SourceJobsTests : IClassFixture<SourcesServer>
    {
        private readonly SourcesServer _fx;

        public SourceJobsTests(SourcesServer fx)
        {
            _fx = fx;
        }

        /// <summary>
        /// One trading file: accounts by class and section, journals dated in the year to 30 June
        /// 2026 and the year before, debits positive.
        /// </summary>
        internal static object Ledger(string fileName = "Harbour Street Trading", string username = null, string password = null) => new
        {
            File = new { FileName = fileName, FileDescription = "Trading company" },
            Client = new
            {
                Name = fileName + " Pty Ltd", ClientCode = "HST01", ABN = "12 345 678 901", WorkpaperEntityType = WorkpaperEntityType.Company,
                ContactName = "Jo Citizen", Telephone = "02 9999 0000", Email = "jo@example.com"
            },
            Username = username,
            Password = password,
            Accounts = new object[]
            {
                new { Id = "100", Name = "Sales", Section = "Income", Class = "Income" },
                new { Id = "240", Name = "Wages", Section = "Expenses", Class = "Expense", Control = "Wages" },
                new { Id = "300", Name = "Rent", Section = "Expenses", Class = "Expense" },
                new { Id = "650", Name = "Cash at Bank", Section = "Bank", Class = "Asset" },
                new { Id = "750", Name = "Trade Debtors", Section = "Debtors", Class = "Asset", Control = "Debtors" },
                new { Id = "880", Name = "Trade Creditors", Section = "Creditors", Class = "Liability", Control = "Creditors" },
                new { Id = "890", Name = "PAYG Withholding", Section = "Creditors", Class = "Liability", Control = "PAYG" }
            },
            Journals = new object[]
            {
                new { Date = "2025-06-15", TransactionId = "INV-0", AccountId = "650", Amount = 1000 },
                new { Date = "2025-06-15", TransactionId = "INV-0", AccountId = "100", Amount = -1000 },
                new { Date = "2026-03-10", TransactionId = "INV-1", AccountId = "750", Amount = 1100, Contact = "Alpha Pty Ltd", Reference = "INV-1" },
                new { Date = "2026-03-10", TransactionId = "INV-1", AccountId = "100", Amount = -1100 },
                new { Date = "2026-06-10", TransactionId = "INV-2", AccountId = "750", Amount = 220, Contact = "Beta Pty Ltd", Reference = "INV-2" },
                new { Date = "2026-06-10", TransactionId = "INV-2", AccountId = "100", Amount = -220 },
                new { Date = "2026-04-20", TransactionId = "PAY-1", AccountId = "240", Amount = 500 },
                new { Date = "2026-04-20", TransactionId = "PAY-1", AccountId = "650", Amount = -400 },
                new { Date = "2026-04-20", TransactionId = "PAY-1", AccountId = "890", Amount = -100 },
                new { Date = "2026-05-31", TransactionId = "BILL-1", AccountId = "300", Amount = 300 },
                new { Date = "2026-05-31", TransactionId = "BILL-1", AccountId = "880", Amount = -300, Contact = "Landlord Co", Reference = "BILL-1" }
            }
        };

        /// <summary>
        /// The trial balance of Ledger() for the year to 30 June 2026: id, name, balance and prior
        /// year, as the API sends them (debits positive).
        /// </summary>
        internal static readonly string[] LedgerTrialBalance =
        {
            "100 Sales -1320 -1000", "240 Wages 500 0", "300 Rent 300 0", "650 Cash at Bank 600 1000",
            "750 Trade Debtors 1320 0", "880 Trade Creditors -300 0", "890 PAYG Withholding -100 0"
        };

        /// <summary>
        /// Opens Connected_Workpaper with the software and file id set, the year to 30 June 2026
        /// and comparatives on. The optional home callback makes further edits on the Home sheet of
        /// the ClosedXML workbook passed in.
        /// </summary>
        private Excel.Workbook OpenConnected(string software, string fileId, Action<IXLWorksheet> home = null) =>
            _fx.Open("Connected_Workpaper", book =>
            {
                var sheet = book.Worksheet("Home");
                Set(book, "Cl_Software", software);
                Set(book, "Cl_FileId", fileId);
                Set(book, "PeriodStartDate", new DateTime(2025, 7, 1));
                Set(book, "PeriodEndDate", new DateTime(2026, 6, 30));
                Set(book, "Cl_SoftwareComparatives", true);
                home?.Invoke(sheet);
            });

        /// <summary>
        /// Writes to the first cell of the first range of a workbook-level defined name; Single
        /// throws if the name is absent or defined twice.
        /// </summary>
        internal static void Set(XLWorkbook book, string name, XLCellValue value) =>
            book.DefinedNames.Single(n => n.Name == name).Ranges.First().FirstCell().Value = value;

        /// <summary>
        /// Reads a named range's value as text from the open Excel workbook.
        /// </summary>
        private static string Text(Excel.Workbook workbook, string name) => RangeUtils.GetRangeValue(workbook, name);

        // The Connect File panel offers the product's sources, lists and searches a connection's
        // files, and loading the chosen one writes the client, software and period and brings in
        // its trial balance; Setup opens the site.
        [Fact]
        public void ConnectFilePanel_LoadsTheChosenFileIntoTheWorkpaper()
        {
            _fx.WriteFile("xero", "hst", Ledger());
            _fx.WriteFile("xero", "other", Ledger("Other Traders"));
            // Removing the QuickBooks Online folder leaves that connection with no files, which is
            // what makes the panel show its manage link later in the test.
            var qbo = Path.Combine(_fx.Server.DataFolder, "connections", "qbo");
            if (Directory.Exists(qbo))
            {
                Directory.Delete(qbo, true);
            }
            var workbook = _fx.Open("Connected_Workpaper", book =>
            {
                Set(book, "PeriodStartDate", new DateTime(2025, 7, 1));
                Set(book, "PeriodEndDate", new DateTime(2026, 6, 30));
                // Setting the import mode here lets the test check both that the panel reads
                // HideAllSubAccounts and that the workbook still holds it after loading.
                Set(book, "Cl_XPAImportMode", (int)XpaImportMode.HideAllSubAccounts);
            });

            _fx.Run(async () =>
            {
                var panel = new FileSourcesViewModel();
                Assert.Null(panel.ErrorMessage);
                // The panel offers all eight sources in this order, including Excel and Active
                // Ledger & Reporting.
                Assert.Equal(new[] { "Class", "MYOB AccountRight", "MYOB Essentials", "Xero", "QuickBooks Online", "Pelvetro APS", "Excel", "Active Ledger & Reporting" },
                    panel.ConnectionServices.Select(s => s.Name));
                Assert.Equal(XpaImportMode.HideAllSubAccounts, panel.XpaImportMode);

                panel.ConnectionService = panel.ConnectionServices.Single(s => s is XeroService);
                // Choosing a service loads its files asynchronously; the wait ends once loading
                // stops and both Xero files, hst and other, are listed.
                await Until(() => !panel.IsLoading && panel.AccountingFiles?.Count() == 2);
                // The lower-case "harb" still matches Harbour Street Trading and leaves out Other
                // Traders.
                panel.SearchString = "harb";
                Assert.Equal("Harbour Street Trading", panel.AccountingFiles.Single().FileName);
                panel.SelectedAccountingFile = panel.AccountingFiles.Single();
                Assert.True(panel.LoadCommand.CanExecute(null));

                // Built from the panel's own service, file and dates, with comparatives on.
                var details = new ConnectionSelectionDetails
                {
                    ConnectionService = panel.ConnectionService, AccountingFile = panel.SelectedAccountingFile,
                    ShowComparatives = true, StartDate = panel.StartDate, EndDate = panel.EndDate
                };
                // Loading writes the client, software, file id and period into the workbook; the
                // trial balance refresh then runs as a separate step.
                await AddinSteps.LoadFile(_fx.Excel, panel, details);
                await AddinSteps.RefreshTrialBalance(workbook);

                // A connection with no files shows the manage notice; Setup opens its page.
                panel.ConnectionService = panel.ConnectionServices.Single(s => s is QboService);
                await Until(() => !panel.IsLoading && panel.ShowManageLink);
                // Setup on a connection with no files opens the site's manage page for qbo, which
                // OpenedUrl captures.
                Assert.Equal(_fx.Server.BaseUrl + "/user/connections/manage/qbo", OpenedUrl(() => panel.SetupConnectionCommand.Execute(null)));
                Assert.Null(panel.ErrorMessage);
            });

            Assert.Equal("Harbour Street Trading Pty Ltd", Text(workbook, "Cl_Name"));
            Assert.Equal("HST01", Text(workbook, "Cl_Code"));
            Assert.Equal("12 345 678 901", Text(workbook, "Cl_ABNTFN"));
            Assert.Equal("Company", Text(workbook, "Cl_EntityType"));
            Assert.Equal("hst", Text(workbook, "Cl_FileId"));
            Assert.Equal("Xero", Text(workbook, "Cl_Software"));
            Assert.Equal(new DateTime(2026, 6, 30), DateUtils.GetWorkbookEndDate(workbook));
            Assert.Equal(new DateTime(2025, 7, 1), DateUtils.GetWorkbookStartDate(workbook));
            Assert.Equal(XpaImportMode.HideAllSubAccounts, RangeUtils.GetRangeValue<XpaImportMode>(workbook, "Cl_XPAImportMode"));
            // The refresh read the Xero hst file loaded above, so Index holds the rows of
            // LedgerTrialBalance.
            Assert.Equal(LedgerTrialBalance, AddinSteps.ReadIndex(workbook).Select(r => $"{r.SortId} {r.AccountName} {r.Balance} {r.Comparative}"));
        }

        // Each source's refresh writes its trial balance into Index.
        [Theory]
        [InlineData("bgl360", ApiType.Bgl360)]
        [InlineData("class", ApiType.Class)]
        [InlineData("xero", ApiType.Xero)]
        [InlineData("qbo", ApiType.QBO)]
        [InlineData("myob-ar", ApiType.MYOBAccountRight)]
        [InlineData("myob-es", ApiType.MYOBEssentials)]
        public void RefreshTrialBalance_FromEachApiSource(string connection, ApiType apiType)
        {
            // The credentials are stored with the file, so a source that signs in per file has a
            // password to check.
            _fx.WriteFile(connection, "hst", Ledger(username: "sam", password: "secret"));
            // The software cell takes the ApiType's description text, and that text selects the
            // active connection service.
            var workbook = OpenConnected(apiType.GetDescription(), "hst");

            _fx.Run(async () =>
            {
                var service = ConnectionService.GetActiveConnectionService(workbook);
                Assert.Equal(apiType, service.ApiType);
                // Only a service that needs a user password goes through the sign-in check; the
                // other sources go straight to the refresh.
                if (service.RequiresUserPassword)
                {
                    // MYOB AccountRight signs in to the file with the user's own password.
                    var file = new AccountingFileDto { FileId = "hst" };
                    // A wrong password raises a plain Exception carrying the message below, while
                    // the right one returns details for the same file.
                    var refused = await Assert.ThrowsAsync<Exception>(() => service.GetClientDetails(new ConnectionSelectionDetails { AccountingFile = file }, "sam", "wrong"));
                    Assert.Equal("The user name or password for this file is wrong.", refused.Message);
                    Assert.Equal("hst", (await service.GetClientDetails(new ConnectionSelectionDetails { AccountingFile = file }, "sam", "secret")).FileId);
                }

                await AddinSteps.RefreshTrialBalance(workbook);
            });

            var rows = AddinSteps.ReadIndex(workbook);
            // Traced from Ledger: sales are -1100 - 220 = -1320 this year and -1000 from INV-0
            // last year. Cash opens at 1000 and PAY-1 takes 400, leaving 600. Debtors are 1100 +
            // 220 = 1320.
            Assert.Equal(LedgerTrialBalance, rows.Select(r => $"{r.SortId} {r.AccountName} {r.Balance} {r.Comparative}"));
            // Row 650 is written with the AddBank mode.
            Assert.Equal("AddBank", rows.Single(r => r.SortId == "650").Mode);
            // A refresh also stamps TrialBalance_LastImported.
            Assert.NotNull(RangeUtils.GetRangeValueObject(workbook, "TrialBalance_LastImported"));
        }

        // A Pelvetro ledger is read in process with the workbook's import mode.
        [Fact]
        public void RefreshTrialBalance_FromAPelvetroLedger()
        {
            var workbook = _fx.Open("Pelvetro_Workpaper", book =>
            {
                // The file id is the ledger's path on disk, since a Pelvetro ledger is read in
                // process rather than fetched from the server.
                Set(book, "Cl_FileId", PelvetroLedger.Path);
                Set(book, "Cl_Software", "Pelvetro APS");
                Set(book, "PeriodStartDate", new DateTime(2021, 7, 1));
                Set(book, "PeriodEndDate", new DateTime(2022, 6, 30));
                Set(book, "Cl_XPAImportMode", (int)XpaImportMode.HideAllSubAccounts);
            });

            _fx.Run(() => AddinSteps.RefreshTrialBalance(workbook));

            var rows = AddinSteps.ReadIndex(workbook);
            // HideAllSubAccounts folds 750/10, 750/20 and 800/01 into their parents, matching the
            // same mode in the trial balance tests. The 1700 is sales including the year-end
            // adjustment, and the 430 is the folded debtors.
            Assert.Equal("A 650 750 800 ATotal L 880 LTotal C 500 CTotal R 100 RTotal E 240 ETotal NetProfit", string.Join(" ", rows.Select(r => r.SortId)));
            Assert.Equal(1700m, rows.Single(r => r.SortId == "100").Balance);
            Assert.Equal(430m, rows.Single(r => r.SortId == "750").Balance);
        }

        // The workbook's own "Trial Balance Import" sheet: debit less credit, the account number
        // beside the name, rows without a name left out.
        [Fact]
        public void RefreshTrialBalance_FromTheTrialBalanceImportSheet()
        {
            var workbook = _fx.Open("Connected_Workpaper", book =>
            {
                // With Cl_FileId set to Excel, the refresh reads the Trial Balance Import sheet,
                // whose columns A to D hold account number, name, debit and credit.
                Set(book, "Cl_FileId", "Excel");
                var import = book.Worksheet("Trial Balance Import");
                import.Cell("A2").Value = "1-100";
                import.Cell("B2").Value = "Cash";
                import.Cell("C2").Value = 500;
                import.Cell("D2").Value = 0;
                import.Cell("A3").Value = "4-100";
                import.Cell("C3").Value = 10;
                import.Cell("B4").Value = "Sales";
                import.Cell("D4").Value = 800;
            });

            _fx.Run(() => AddinSteps.RefreshTrialBalance(workbook));

            // Row 2 has both a number and a name, so the name gains the number in brackets and the
            // balance is 500 - 0. Row 3 has no name and is dropped. Row 4 has no number, so its
            // name also serves as the sort id, and 0 - 800 gives -800.
            Assert.Equal(new[] { "1-100 Cash (1-100) 500 0", "Sales Sales -800 0" },
                AddinSteps.ReadIndex(workbook).Select(r => $"{r.SortId} {r.AccountName} {r.Balance} {r.Comparative}"));
        }

        /// <summary>
        /// An Active Ledger file with two datasets, FY2026 and FY2025, whose source carries ApiType
        /// 3. Every journal names its dataset, and only Sales and Cash carry taxonomy ids.
        /// </summary>
        internal static object CirrusFile(Guid current, Guid prior) => new
        {
            File = new { FileName = "Harbour Street Trading" },
            Client = new { Name = "Harbour Street Trading Pty Ltd", ClientCode = "HST01" },
            Datasets = new object[]
            {
                new { Id = current, Name = "FY2026", StartDate = "2025-07-01", EndDate = "2026-06-30", Source = new { Name = "Xero", ApiType = 3 } },
                new { Id = prior, Name = "FY2025", StartDate = "2024-07-01", EndDate = "2025-06-30", Source = new { Name = "Xero", ApiType = 3 } }
            },
            Accounts = new object[]
            {
                new { Id = "100", Name = "Sales", Section = "Income", Class = "Income", TaxonomyId = "INC.SALES", Taxonomy = "Sales revenue" },
                new { Id = "650", Name = "Cash at Bank", Section = "Bank", Class = "Asset", TaxonomyId = "AST.CASH", Taxonomy = "Cash" },
                new { Id = "750", Name = "Trade Debtors", Section = "Debtors", Class = "Asset", Control = "Debtors" }
            },
            Journals = new object[]
            {
                new { Date = "2025-03-01", DatasetId = prior, TransactionId = "P-1", AccountId = "650", Amount = 900 },
                new { Date = "2025-03-01", DatasetId = prior, TransactionId = "P-1", AccountId = "100", Amount = -900 },
                new { Date = "2026-02-01", DatasetId = current, TransactionId = "C-1", AccountId = "750", Amount = 400, Contact = "Alpha Pty Ltd" },
                new { Date = "2026-02-01", DatasetId = current, TransactionId = "C-1", AccountId = "100", Amount = -400 },
                new { Date = "2026-05-01", DatasetId = current, TransactionId = "C-2", AccountId = "650", Amount = 250, Description = "Deposit" },
                new { Date = "2026-05-01", DatasetId = current, TransactionId = "C-2", AccountId = "750", Amount = -250, Contact = "Alpha Pty Ltd" }
            }
        };

        // Active Ledger & Reporting refreshes from the workbook's datasets, the prior year from the
        // comparative one, and writes the taxonomy sheet.
        [Fact]
        public void RefreshTrialBalance_FromActiveLedgerDatasets()
        {
            var fileId = Guid.NewGuid();
            // Fresh ids for the file and both datasets keep this test's server file apart from the
            // other tests' files.
            var (current, prior) = (Guid.NewGuid(), Guid.NewGuid());
            _fx.WriteFile("melrivex", fileId.ToString(), CirrusFile(current, prior));
            var workbook = OpenConnected("Active Ledger & Reporting", fileId.ToString());

            _fx.Run(async () =>
            {
                // The dataset dialog: the file's datasets, this year's and last year's chosen, the
                // period set from the dataset; its choice stored as LoadCommand stores it.
                var details = new ConnectionSelectionDetails { ConnectionService = new CirrusService(), AccountingFile = new AccountingFileDto { FileId = fileId.ToString() } };
                // The view model is given a new Window so that its DialogResult can be read after
                // LoadCommand runs.
                var dialog = new CirrusDataViewModel(new Window(), details, new CirrusService());
                await dialog.LoadData();
                dialog.Dataset = dialog.Datasets.Single(d => d.Id == current);
                dialog.CompareDataset = dialog.Datasets.Single(d => d.Id == prior);
                dialog.LoadCommand.Execute(null);
                Assert.True(dialog.Window.DialogResult);
                // Choosing FY2026 sets the start date to that dataset's 1 July 2025, and choosing
                // a compare dataset turns comparatives on.
                Assert.Equal((new DateTime(2025, 7, 1), true), (details.StartDate, details.ShowComparatives));
                // Stores the chosen dataset ids in the workbook, so the refresh below reads from
                // those datasets.
                UserActions.UpdateSoftwareDetails(workbook, details.ConnectionService, details.ShowComparatives, details.ShowVariance, null, null,
                    details.CirrusDatasetId, details.CirrusComparativeDatasetId);
                var source = await new CirrusService().GetSource(current.ToString());
                // GetSource returns the dataset's source, whose ApiType is the 3 written in
                // CirrusFile.
                Assert.Equal(CirrusApiTypeXero, (int)source.ApiType);
                // The refresh dialog offers Active Ledger's own figures or the source's; the
                // source's is a full refresh.
                var refresh = new CirrusRefreshViewModel(new Window(), source.ApiType);
                // Active Ledger comes first and the source's own type second, so taking the last
                // entry chooses the source.
                Assert.Equal(new[] { CirrusApiType.ActiveLedger, source.ApiType }, refresh.Connections.Select(c => c.ApiType).ToArray());
                refresh.Connection = refresh.Connections.Last();
                refresh.OkCommand.Execute(null);
                Assert.True(refresh.Window.DialogResult);
                // fullRefresh is true here, because a connection other than Active Ledger was
                // chosen.
                await AddinSteps.RefreshTrialBalance(workbook, fullRefresh: refresh.Connection.ApiType != CirrusApiType.ActiveLedger);
            });

            // Balances are per dataset. This year, sales are -400, cash is 250 from C-2 alone, and
            // debtors are 400 - 250 = 150. The comparatives come from FY2025's P-1, giving -900
            // and 900, with nothing for debtors.
            Assert.Equal(new[] { "100 Sales -400 -900", "650 Cash at Bank 250 900", "750 Trade Debtors 150 0" },
                AddinSteps.ReadIndex(workbook).Select(r => $"{r.SortId} {r.AccountName} {r.Balance} {r.Comparative}"));
            var taxonomy = SheetUtils.GetSheetFromName(workbook, "Taxonomy");
            Assert.Equal(Excel.XlSheetVisibility.xlSheetHidden, taxonomy.Visible);
            // The Taxonomy sheet is written but hidden, and its TaxonomyIDs name reads INC.SALES,
            // the id on account 100.
            Assert.Equal("INC.SALES", RangeUtils.GetRangeValue(workbook, "Tx_LedgerReport.TaxonomyIDs"));
        }

        /// <summary>
        /// The ApiType value CirrusFile writes for the Xero source, compared as an int.
        /// </summary>
        private const int CirrusApiTypeXero = 3;

        // The ledger window of an account, through its view model and commands: the lines signed
        // into debits and credits with their totals and journal links, the dataset's add-journal
        // link, a refresh that picks up a new line, and the copy for Excel.
        [Fact]
        public void GeneralLedger_RowsTotalsJournalLinksRefreshAndCopy()
        {
            var fileId = Guid.NewGuid();
            var (current, prior) = (Guid.NewGuid(), Guid.NewGuid());
            _fx.WriteFile("melrivex", fileId.ToString(), CirrusFile(current, prior));
            // A Class file named fund is also written, for the fund ledger read at the end of the
            // test.
            _fx.WriteFile("class", "fund", Ledger());
            // Setting Cl_DatasetId through the Home callback points the ledger window at FY2026.
            var cirrus = OpenConnected("Active Ledger & Reporting", fileId.ToString(), home => Set(home.Workbook, "Cl_DatasetId", current.ToString()));
            var viewModel = new LedgerViewModel(new Window(), "750", false);

            _fx.Run(viewModel.Initialise);
            Assert.Null(viewModel.ErrorMessage);
            // C-1 debits 750 by 400 and C-2 credits it by 250, so each line fills only one of
            // Debit and Credit and leaves the other null.
            Assert.Equal(new decimal?[] { 400m, null }, viewModel.Ledgers.Select(r => r.Debit));
            Assert.Equal(new decimal?[] { null, 250m }, viewModel.Ledgers.Select(r => r.Credit));
            Assert.Equal((400m, 250m), (viewModel.TotalDebit, viewModel.TotalCredit));
            // Each line links to its journal by transaction id, and the last line is C-2.
            Assert.EndsWith("&transactionId=C-2", viewModel.Ledgers.Last().JournalUrl);
            Assert.True(viewModel.AddJournalCommand.CanExecute(null));
            Assert.StartsWith(_fx.Server.BaseUrl + "/connections/melrivex/journal?fileId=" + fileId, viewModel.AddJournalUrl);

            // Rewrites the server file with an extra debit of 75 to 750 in FY2026, so the refresh
            // has a new line to pick up.
            var file = JObject.FromObject(CirrusFile(current, prior));
            ((JArray)file["Journals"]).Add(JObject.FromObject(new { Date = "2026-06-01", DatasetId = current, TransactionId = "C-3", AccountId = "750", Amount = 75 }));
            _fx.WriteFile("melrivex", fileId.ToString(), file);
            _fx.Run(() =>
            {
                // Execute returns at once while the refresh carries on, hence the Pump on
                // IsLoading after this block.
                viewModel.RefreshCommand.Execute(null);
                return Task.CompletedTask;
            });
            SourcesServer.Pump(() => !viewModel.IsLoading);
            // 400 + 75 = 475 once the refresh has finished.
            Assert.Equal(475m, viewModel.TotalDebit);

            _fx.Run(() =>
            {
                viewModel.ExcelCommand.Execute(null);
                return Task.CompletedTask;
            });
            // The copy is tab-separated with CRLF line ends, and empty entries are dropped before
            // counting.
            var copied = System.Windows.Forms.Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Date\tDescription\tDebit\tCredit", copied[0]);
            // One header line plus three journal lines: C-1, C-2 and the new C-3.
            Assert.Equal(4, copied.Length);

            _fx.Run(async () =>
            {
                // Opened, from the item job tests, returns the URL each command sent to the
                // browser folder.
                Assert.Equal(viewModel.AddJournalUrl, await Items.ItemJobTests.Opened(_fx.Server.BrowserFolder, () => viewModel.AddJournalCommand.Execute(null)));
                var row = viewModel.Ledgers.First();
                Assert.Equal(row.JournalUrl, await Items.ItemJobTests.Opened(_fx.Server.BrowserFolder, () => viewModel.EditJournalCommand.Execute(row)));

                // A fund's ledger opens the year with its balance brought forward.
                var fund = await new ClassConnectionService().GetLedgers("fund", "650", new DateTime(2025, 7, 1), new DateTime(2026, 6, 30));
                // Ledger() puts INV-0's 1000 into cash in the prior year, so the year to 30 June
                // 2026 opens with 1000. PAY-1's -400 follows with an empty description.
                Assert.Equal(new[] { "Opening Balance 1000", " -400" }, fund.Select(r => $"{r.Description} {r.Balance}"));
            });
        }

        // The import commands fetch the connection's figures into the template's names.
        [Fact]
        public void ImportCommands_WriteDebtorsCreditorsBasWagesAndRental()
        {
            // Alpha owed 700 at the prior year end and paid it during the year.
            var ledger = JObject.FromObject(Ledger());
            ((JArray)ledger["Journals"]).Add(JObject.FromObject(new { Date = "2025-05-01", AccountId = "750", Amount = 700, Contact = "Alpha Pty Ltd" }));
            ((JArray)ledger["Journals"]).Add(JObject.FromObject(new { Date = "2025-09-01", AccountId = "750", Amount = -700, Contact = "Alpha Pty Ltd" }));
            // With the two extra Alpha journals, Alpha owes 700 at 30 June 2025 and none of it at
            // 30 June 2026.
            _fx.WriteFile("xero", "hst", ledger);
            var xero = OpenConnected("Xero", "hst");
            // Sheet-level names as a Debtors template holds them: the total, detail, balance and
            // 90-plus columns for rows 3 to 6, the prior-year cells, and the BAS and wages labels
            // and values.
            var sheet = AddSheet(xero, "Debtors", "Total", "B1", "Balances_Detail", "A3:A6", "Balances_Balance", "B3:B6", "Balances_Band90PlusDays", "C3:C6",
                "Total_PriorYearValue", "D1", "Balances_Band60Days_PriorYearValue", "D3:D6",
                "LabelG1_9", "F1", "LabelW1_10", "F2", "LabelW5_10", "F3", "Gross_10", "G1", "Tax_10", "G2");
            ((Excel.Range)sheet.Cells[6, 1]).Value2 = "left from before";
            // Three commands run on the one sheet. The old text placed in row 6 shows whether the
            // detail range is cleared past the rows written.
            RunCommands(xero, sheet, "ImportDebtors", "ImportBAS", "ImportWages");
            var creditors = AddSheet(xero, "Creditors", "Total", "B1", "Balances_Detail", "A3:A4", "Balances_Band30Days", "B3:B4");
            RunCommands(xero, creditors, "ImportCreditors");

            // The debtors total is 1100 + 220 = 1320, since Alpha's 700 was paid during the year.
            Assert.Equal(1320d, Cell(sheet, 1, 2));
            // Rows 5 and 6 come back empty, so the old text in row 6 was cleared.
            Assert.Equal(new object[] { "Alpha Pty Ltd", "Beta Pty Ltd", null, null }, Enumerable.Range(3, 4).Select(r => Cell(sheet, r, 1)));
            Assert.Equal(new object[] { 1100d, 220d }, Enumerable.Range(3, 2).Select(r => Cell(sheet, r, 2)));
            // Alpha's 1100 from 10 March lands in the 90-plus band, and Beta's 220 from 10 June
            // does not.
            Assert.Equal(new object[] { 1100d, 0d }, Enumerable.Range(3, 2).Select(r => Cell(sheet, r, 3) ?? 0d));
            // In the prior year, the 700 of 1 May 2025 gives a total of 700 and sits in Alpha's
            // 60-day cell, while row 4 has nothing.
            Assert.Equal(new object[] { 700d, 700d, 0d }, new[] { 1, 3, 4 }.Select(r => Cell(sheet, r, 4) ?? 0d));
            Assert.Equal(new object[] { 1100d, 500d, 100d }, Enumerable.Range(1, 3).Select(r => Cell(sheet, r, 6)));
            // The 500 wages and the 100 withheld both come from PAY-1.
            Assert.Equal(new object[] { 500d, 100d }, Enumerable.Range(1, 2).Select(r => Cell(sheet, r, 7)));
            // On the creditors sheet, BILL-1's 300 to Landlord Co is both the total and the one
            // detail row, with the credit shown positive.
            Assert.Equal(new object[] { 300d, "Landlord Co", 300d }, new[] { Cell(creditors, 1, 2), Cell(creditors, 3, 1), Cell(creditors, 3, 2) });

            // A Class fund with one rented property, whose income and rates accounts are tagged
            // with that property and a rental item.
            _fx.WriteFile("class", "fund", new
            {
                Properties = new[] { new { Name = "BeachRd", Address = new { Line1 = "12 Beach Rd", Suburb = "Manly", State = "NSW", PostCode = "2095" }, DateFirstRented = "2019-05-01", NumberOfWeeksRented = 52 } },
                Accounts = new object[]
                {
                    new { Id = "251", Name = "Rent received", Class = "Income", Property = "BeachRd", RentalItem = "GrossRent" },
                    new { Id = "401", Name = "Council rates", Class = "Expense", Property = "BeachRd", RentalItem = "Rates" }
                },
                Journals = new object[]
                {
                    new { Date = "2025-02-01", AccountId = "251", Amount = -2000 },
                    new { Date = "2026-02-01", AccountId = "251", Amount = -2600 },
                    new { Date = "2026-03-01", AccountId = "401", Amount = 400 }
                }
            });
            var fund = OpenConnected("Class", "fund");
            var rental = AddSheet(fund, "Rental", "PropertyName", "B1", "GrossRent", "B2", "GrossRent_PriorYearValue", "C2", "Rates", "B3", "NetIncome", "B4",
                "Address_Suburb", "B5", "NumberOfWeeksRented", "B6");
            // The command text is split on the dot into two commands, and the sort id names the
            // property to import.
            RunCommands(fund, rental, "Class.ImportProperty", sortId: "BeachRd");

            // Rent received is a credit of 2600, shown positive, and net income is 2600 - 400 =
            // 2200. The suburb and weeks rented come from the property record.
            Assert.Equal(new object[] { "BeachRd", 2600d, 400d, 2200d, "Manly", 52d }, Enumerable.Range(1, 6).Select(r => Cell(rental, r, 2)));
            // The prior year's rent of 2000 fills the prior-year cell.
            Assert.Equal(2000d, Cell(rental, 2, 3));
        }

        /// <summary>
        /// Value2 returns numbers as double, hence the d suffixes in the expected values.
        /// </summary>
        internal static object Cell(Excel.Worksheet sheet, int row, int column) => ((Excel.Range)sheet.Cells[row, column]).Value2;

        /// <summary>
        /// A template sheet with sheet-level names (name, address pairs), as the templates hold
        /// them.
        /// </summary>
        internal static Excel.Worksheet AddSheet(Excel.Workbook workbook, string name, params string[] names)
        {
            // The sheet is added visible and handed back through the out argument.
            SheetUtils.AddBlankSheet(workbook, name, Excel.XlSheetVisibility.xlSheetVisible, out var sheet);
            for (var i = 0; i < names.Length; i += 2)
            {
                // Each address is made absolute cell by cell by splitting letters from digits, so
                // A3:A6 becomes $A$3:$A$6, and is prefixed with the quoted sheet name; names must
                // come in name, address pairs.
                sheet.Names.Add(names[i], $"='{name}'!{string.Join(":", names[i + 1].Split(':').Select(a => "$" + new string(a.TakeWhile(char.IsLetter).ToArray()) + "$" + new string(a.SkipWhile(char.IsLetter).ToArray())))}");
            }

            return sheet;
        }

        /// <summary>
        /// The import commands of a workpaper record, run as the add-in runs them when it imports a
        /// template sheet.
        /// </summary>
        private void RunCommands(Excel.Workbook workbook, Excel.Worksheet sheet, string commands, string sortId = null)
        {
            // The selection carries only the command text and the sort id.
            var selection = new WorkpaperSelectionResult
            {
                TemplateDetailedWorkpaper = new WorkpaperTemplateDetailed { Commands = commands },
                WorkpaperRecord = new WorkpaperRecord { SortId = sortId }
            };
            // The runner works against the workbook's Index sheet and the given template sheet,
            // using the workbook's config from AppState.
            var runner = new CommandRunner(SheetUtils.GetSheetFromName(workbook, "Index"), sheet, AppState.GetWorkbookConfig(workbook));
            // The command string is split on commas and then on dots, so "ImportDebtors,ImportBAS"
            // gives two entries and "Class.ImportProperty" gives Class and ImportProperty.
            _fx.Run(() => runner.RunImportCommands(selection, commands.Split(',').SelectMany(c => c.Split('.')).ToList()));
        }

        /// <summary>
        /// Joins separate command names with commas for the overload above; the call that passes
        /// sortId by name binds to that overload.
        /// </summary>
        private void RunCommands(Excel.Workbook workbook, Excel.Worksheet sheet, params string[] commands) =>
            RunCommands(workbook, sheet, string.Join(",", commands));

        internal static async Task Until(Func<bool> done)
        {
            // Polls up to 1500 times at 20 ms apart, about 30 seconds in all, and stops early once
            // done holds.
            for (var i = 0; i < 1500 && !done(); i++)
            {
                await Task.Delay(20);
            }

            // done is checked once more, so a timeout fails the test with this message.
            Assert.True(done(), "Timed out waiting for the panel.");
        }

        /// <summary>
        /// The URL the action opens in the system browser (xdg-open under Mono), caught by a
        /// browser that writes it down.
        /// </summary>
        private string OpenedUrl(Action action)
        {
            // A folder holding a script named xdg-open that records the URL it is given.
            var folder = Path.Combine(_fx.Server.DataFolder, "recording-browser");
            var opened = Path.Combine(folder, "opened.txt");
            Directory.CreateDirectory(folder);
            // The script writes its first argument, without a trailing newline, into opened.txt.
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\nprintf '%s' \"$1\" > \"" + opened + "\"\n");
            // The script must be executable before it can be run as the browser.
            Process.Start("chmod", "+x \"" + Path.Combine(folder, "xdg-open") + "\"").WaitForExit();
            // URL opening goes to this folder until the finally block restores the fixture's
            // browser folder.
            DesktopAuthClientTests.UseBrowser(folder);
            try
            {
                action();
                // Waits until opened.txt exists and holds text, then returns that text, or null if
                // the file was never written.
                SourcesServer.Pump(() => File.Exists(opened) && File.ReadAllText(opened).Length > 0, 10);
                return File.Exists(opened) ? File.ReadAllText(opened) : null;
            }
            finally
            {
                // The restore runs even when action throws, so later tests keep the fixture's
                // browser.
                DesktopAuthClientTests.UseBrowser(_fx.Server.BrowserFolder);
            }
        }
    }
}
