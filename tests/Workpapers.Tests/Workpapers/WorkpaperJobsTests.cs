/*
 * Drives the workpaper jobs end to end through the add-in. These cover inserting cloud and local
 * templates, adding link and sheet rows to the Index, deleting a row, following links by
 * double-click, rollover from a prior-year workbook, server suggestions, rollover choices and
 * Go_Command hyperlinks. Each test opens a WorkpapersSession on the shared WorkpapersServer
 * fixture. Most write a template catalogue, sign in, then call LoadCatalogue to fill
 * AppState.TemplatesHouse before building a WorkpaperSelectionResult for an Index row. Results are
 * read back by column name through session.Cell and checked as sheet ids, titles, modes and
 * hyperlinks. Two tests swap the global Serilog logger for LogCollector to see which messages or
 * commands were logged.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities.AutoInserts;
using Workpapers.Next.Utilities.AutoInserts.Model;
using Workpapers.Tests.Identity;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Workpapers
{
    /// <summary>
    /// The workpaper jobs through the add-in's own code, in the stand-in Excel, against the
    /// stand-in server. Jobs behind the licence start from the code that runs after the refused
    /// check.
    /// </summary>
    [Collection("Addin")]
    public class WorkpaperJobsTests : IClassFixture<WorkpapersServer>
    {
        /// <summary>
        /// Shared by every test in the class; each test opens its own session on it and disposes
        /// that session at the end.
        /// </summary>
        private readonly WorkpapersServer _server;

        public WorkpaperJobsTests(WorkpapersServer server)
        {
            _server = server;
        }

        /// <summary>
        /// The selection is anchored on column 3 of the row, the Mode cell, and starts from the
        /// record already on that row as read by WorkpaperRecordRepository. The type and optional
        /// template then say what to add there.
        /// </summary>
        private static WorkpaperSelectionResult Selection(Excel.Worksheet index, int row, WorkpaperType type, WorkpaperTemplateDetailed template = null) =>
            new WorkpaperSelectionResult((Excel.Range)index.Cells[row, 3], true)
            {
                WorkpaperRecord = new WorkpaperRecordRepository(index).ReadFromRow(row),
                WorkpaperType = type,
                TemplateDetailedWorkpaper = template
            };

        /// <summary>
        /// Returns the formula text of the sheet's Tm_WorksheetTitle name, which points at an Index
        /// Title cell; comparing it shows which Index row the sheet is tied to.
        /// </summary>
        private static string Formula(Excel.Worksheet sheet, string name) => Convert.ToString(sheet.GetNamedRange("Tm_WorksheetTitle").Formula);

        // The catalogue comes from the server; the template chosen is downloaded, copied in under a
        // unique name with an index row in its section and its command run; a Go_Command hyperlink
        // on the sheet runs that command again.
        [Fact]
        public void Cloud_template_inserted_and_its_command_rerun()
        {
            using (var session = new WorkpapersSession(_server))
            {
                session.WriteCloudCatalogue();
                // A sheet already named "A1 Bank Rec" forces the inserted copy to take a different
                // code.
                session.Open(session.CreateWorkpaper("cloud.xlsx", b => b.AddWorksheet("A1 Bank Rec")));
                // Signing in comes before loading, since the cloud catalogue is fetched from the
                // server. The local test below loads without signing in.
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);

                var house = AppState.TemplatesHouse;
                // An empty error text means the catalogue loaded; otherwise that text becomes the
                // failure message.
                Assert.True(string.IsNullOrEmpty(house.ErrorLoadingWorksheets), house.ErrorLoadingWorksheets);
                Assert.Equal(new[] { "Bank Reconciliation", "Trade Debtors" }, house.Worksheets.Select(t => t.Title));

                var index = session.Index;
                // Inserts the first template, Bank Reconciliation, at Index row 2.
                session.Add(Selection(index, 2, WorkpaperType.Worksheet, house.Worksheets[0]));

                // "A1 Bank Rec" is taken, so the copy is coded A1-2.
                var sheet = (Excel.Worksheet)session.Workbook.Worksheets["A1-2 Bank Rec"];
                Assert.Equal("Worksheet", session.Cell(index, 2, "WPType"));
                Assert.Equal("A1-2 Bank Reconciliation", session.Cell(index, 2, "Title"));
                Assert.Equal(WorkpapersSession.BankId.ToString(), session.Cell(index, 2, "Template"));
                Assert.Equal(sheet.GetSheetId(), session.Cell(index, 2, "Ref"));
                // The add-in leaves an AddA row under the new one, ready for the next workpaper in
                // section A.
                Assert.Equal("AddA", session.Cell(index, 3, "Mode"));
                // The sheet's title follows B2, the new row's Title cell.
                Assert.Equal("='Index'!B2", Formula(sheet, "Tm_WorksheetTitle"));

                // A comment row above moves the workpaper's row down; the command run again follows
                // it.
                session.Add(Selection(index, 2, WorkpaperType.Comment));
                sheet.Names.Add("Go_Command.LinkWorksheetTitle", "='A1-2 Bank Rec'!$A$5");
                // The hyperlink's sub-address is the Go_Command name, so following it goes through
                // the add-in's Go_Command handling with the command LinkWorksheetTitle.
                sheet.Hyperlinks.Add(sheet.Range["A5"], "", "'A1-2 Bank Rec'!Go_Command.LinkWorksheetTitle");
                sheet.Activate();
                ((Excel.Range)sheet.Range["A5"]).Select();
                // The sheet is activated and A5 selected first, as a user clicking the link would
                // have it.
                sheet.Range["A5"].Hyperlinks[1].Follow();
                // Waits until the rerun command has retargeted the title at the moved row. The
                // assertion then reports the formula and any message boxes shown if it has not.
                WorkpapersSession.Pump(() => Formula(sheet, "Tm_WorksheetTitle") == "='Index'!B3");
                Assert.True(Formula(sheet, "Tm_WorksheetTitle") == "='Index'!B3", Formula(sheet, "Tm_WorksheetTitle") + " / " + string.Join(" / ", session.MessageBoxes));
            }
        }

        // The catalogue is the SQLite list beside the .xlsx templates under localPath, and its
        // template is inserted from there.
        [Fact]
        public void Local_catalogue_and_template_inserted()
        {
            using (var session = new WorkpapersSession(_server, cloud: false))
            {
                // The "Sub" part must match the BF_LocalTemplateLocation value set below; the list
                // and the .xlsx sit together in the last folder.
                var folder = Path.Combine(session.Folder, "local", "Sub", "BusFit Templates");
                Directory.CreateDirectory(folder);
                // The file name "Bank" is what the list's WorkbookName column refers to.
                WorkpapersSession.CreateTemplate(Path.Combine(folder, "Bank.xlsx"), "Bank Rec");
                using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(folder, "_IxsaLia List.sqlite")))
                {
                    connection.Open();
                    // One catalogue row: template A1 from Bank.xlsx, section A, long title "Bank
                    // Reconciliation", short title "Bank Rec", command LinkWorksheetTitle.
                    new SQLiteCommand("CREATE TABLE TemplateWorksheets (TemplateId TEXT, WorkbookName TEXT, Section TEXT, LongTitle TEXT, ShortTitle TEXT, Commands TEXT);" +
                                      "INSERT INTO TemplateWorksheets VALUES ('A1', 'Bank', 'A', 'Bank Reconciliation', 'Bank Rec', 'LinkWorksheetTitle');", connection).ExecuteNonQuery();
                }

                // Puts "Sub" in B4 of the properties sheet and names that cell
                // BF_LocalTemplateLocation, telling the add-in which subfolder to read.
                session.Open(session.CreateWorkpaper("local.xlsx", b => b.DefinedNames.Add("BF_LocalTemplateLocation", b.Worksheet("DALDENO_Properties").Cell("B4").SetValue("Sub").AsRange())));
                WorkpapersSession.Run(session.LoadCatalogue);

                var house = AppState.TemplatesHouse;
                Assert.True(string.IsNullOrEmpty(house.ErrorLoadingWorksheets), house.ErrorLoadingWorksheets);
                var template = Assert.Single(house.Worksheets);
                Assert.Equal("A1", template.TemplateId);

                var index = session.Index;
                session.Add(Selection(index, 2, WorkpaperType.Worksheet, template));

                // With no clash, the sheet name is the TemplateId followed by the short title.
                var sheet = (Excel.Worksheet)session.Workbook.Worksheets["A1 Bank Rec"];
                // A local template is recorded by its TemplateId, where the cloud test stores a
                // Guid.
                Assert.Equal("A1", session.Cell(index, 2, "Template"));
                Assert.Equal(sheet.GetSheetId(), session.Cell(index, 2, "Ref"));
                Assert.Equal("='Index'!B2", Formula(sheet, "Tm_WorksheetTitle"));
            }
        }

        // A hyperlink, a SmartLink, an existing sheet and an external workbook's sheet each get
        // their index row in the section.
        [Fact]
        public void Links_existing_and_external_sheets_added()
        {
            using (var session = new WorkpapersSession(_server))
            {
                var external = Path.Combine(session.Folder, "Loan schedule.xlsx");
                WorkpapersSession.CreateTemplate(external, "Loans");
                session.Open(session.CreateWorkpaper("links.xlsx", b => b.AddWorksheet("Bank")));
                var index = session.Index;
                index.Activate();
                // Queued as the answer to the address prompt the Link job opens.
                session.Excel.DialogAnswers.Enqueue("http://127.0.0.1/docs/engagement.pdf");
                session.Add(Selection(index, 2, WorkpaperType.Link));
                Assert.Equal("Link", session.Cell(index, 2, "WPType"));
                Assert.Equal("http://127.0.0.1/docs/engagement.pdf", ((Excel.Range)index.Cells[2, 1]).Hyperlinks[1].Address);

                var smart = Selection(index, 3, WorkpaperType.SmartLink);
                // For a SmartLink the FileName carries an HTML anchor; the title comes from its
                // text and the hyperlink from its href.
                smart.FileName = "<a id=\"x\" href=\"http://127.0.0.1/workpapers/7\">Bank statement</a>";
                session.Add(smart);
                Assert.Equal("SmartLink", session.Cell(index, 3, "WPType"));
                Assert.Equal("Bank statement", session.Cell(index, 3, "Title"));
                Assert.Equal("http://127.0.0.1/workpapers/7", ((Excel.Range)index.Cells[3, 1]).Hyperlinks[1].Address);

                var bank = (Excel.Worksheet)session.Workbook.Worksheets["Bank"];
                // LinkSheet points the row at the existing Bank sheet without copying it, so Ref
                // is that sheet's id.
                session.Add(Selection(index, 4, WorkpaperType.LinkSheet,
                    new WorkpaperTemplateDetailed { Title = "Bank", ShortName = "Bank" }));
                Assert.Equal("LinkSheet", session.Cell(index, 4, "WPType"));
                Assert.Equal(bank.GetSheetId(), session.Cell(index, 4, "Ref"));

                // ExternalSheet copies the sheet from the file named in FileName into the
                // workpaper under the template title "Loan schedule".
                var outside = Selection(index, 5, WorkpaperType.ExternalSheet, new WorkpaperTemplateDetailed { Title = "Loan schedule", ShortName = "Loan schedule" });
                outside.FileName = external;
                session.Add(outside);
                var loans = (Excel.Worksheet)session.Workbook.Worksheets["Loan schedule"];
                Assert.Equal("ExternalSheet", session.Cell(index, 5, "WPType"));
                Assert.Equal(loans.GetSheetId(), session.Cell(index, 5, "Ref"));
                // Four rows were added at rows 2 to 5, so the AddA row has moved to row 6.
                Assert.Equal("AddA", session.Cell(index, 6, "Mode"));
            }
        }

        // Deleting a workpaper row removes the row and the sheet only it pointed at.
        [Fact]
        public void Deleting_a_row_removes_its_sheet()
        {
            using (var session = new WorkpapersSession(_server))
            {
                session.Open(session.CreateWorkpaper("delete.xlsx", b => b.AddWorksheet("Bank")));
                var index = session.Index;
                var bank = (Excel.Worksheet)session.Workbook.Worksheets["Bank"];
                session.Add(Selection(index, 2, WorkpaperType.LinkSheet,
                    new WorkpaperTemplateDetailed { Title = "Bank", ShortName = "Bank" }));
                ((Excel.Range)index.Cells[2, 2]).Select();

                // The prompt is switched off, so no dialog waits for an answer during the delete.
                WorkpapersSession.Run(() => new WorkpaperRecordRepository(index).Delete(2, confirmationPrompt: false));

                // Row 2 holds the AddA row again, showing that the workpaper row itself was
                // removed rather than cleared.
                Assert.Equal("AddA", session.Cell(index, 2, "Mode"));
                Assert.DoesNotContain("Bank", session.Workbook.Worksheets.Cast<Excel.Worksheet>().Select(w => w.Name));
            }
        }

        // Double-clicking a row's link goes to its sheet; on an undownloaded template's row the
        // template is downloaded and put in the row's place.
        [Fact]
        public void Following_links_and_downloading_a_template()
        {
            using (var session = new WorkpapersSession(_server))
            {
                session.WriteCloudCatalogue();
                session.Open(session.CreateWorkpaper("follow.xlsx", b =>
                {
                    b.AddWorksheet("Bank");
                    var index = b.Worksheet("Index");
                    // Row 2 is built by hand as an UndownloadedTemplate row: links, title, mode
                    // AddB, type and, in column 6, the Debtors template id.
                    index.Row(2).InsertRowsAbove(2);
                    index.Cell(2, 1).Value = "B1";
                    index.Cell(2, 2).Value = "Trade Debtors";
                    index.Cell(2, 3).Value = "AddB";
                    index.Cell(2, 4).Value = "UndownloadedTemplate";
                    index.Cell(2, 6).Value = WorkpapersSession.DebtorsId.ToString();
                }));
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);
                var index = session.Index;
                var bank = (Excel.Worksheet)session.Workbook.Worksheets["Bank"];
                // A LinkSheet row at row 3 to Bank gives a link that only navigates.
                session.Add(Selection(index, 3, WorkpaperType.LinkSheet,
                    new WorkpaperTemplateDetailed { Title = "Bank", ShortName = "Bank" }));

                // Column 3 of row 2 holds the mode, not "Add Workpaper": a double-click there adds
                // nothing.
                var clicks = new LogCollector();
                // Debug level, so the click messages the add-in logs are captured.
                Serilog.Log.Logger = new Serilog.LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(clicks).CreateLogger();
                index.Activate();
                ((Excel.Range)index.Cells[2, 3]).Select();
                session.Excel.DoubleClick();
                // The double-click on the mode cell is checked for its log message, because
                // nothing visible would change either way.
                Assert.DoesNotContain("Clicked 'Add Workpaper'", clicks.Messages);

                ((Excel.Range)index.Cells[3, 1]).Select();
                session.Excel.DoubleClick();
                // Navigation can finish after DoubleClick returns, so the test pumps until Bank is
                // active.
                WorkpapersSession.Pump(() => session.Excel.ActiveSheet is Excel.Worksheet s && s.Name == "Bank");
                Assert.Equal("Bank", ((Excel.Worksheet)session.Excel.ActiveSheet).Name);

                index.Activate();
                ((Excel.Range)index.Cells[2, 1]).Select();
                session.Excel.DoubleClick();
                // The download runs asynchronously; the test pumps until the row's type turns from
                // UndownloadedTemplate to Worksheet.
                WorkpapersSession.Pump(() => session.Cell(index, 2, "WPType") == "Worksheet");
                Assert.Equal("Worksheet", session.Cell(index, 2, "WPType"));
                Assert.Equal(WorkpapersSession.DebtorsId.ToString(), session.Cell(index, 2, "Template"));
                // Row 3 is still the LinkSheet row, showing the downloaded template took row 2's
                // place instead of inserting a new row.
                Assert.Equal("LinkSheet", session.Cell(index, 3, "WPType"));
                var debtors = session.Workbook.Worksheets.Cast<Excel.Worksheet>().Single(w => w.Name.EndsWith("Debtors"));
                Assert.Equal(debtors.GetSheetId(), session.Cell(index, 2, "Ref"));
            }
        }

        // Rollover from a prior-year workbook, as the auto-insert panel and its loading panel run
        // it: the rolled-over rows are suggested, their sheets copied in with index rows in their
        // sections, hyperlinks carried over, and open workpaper items moved to the new sheets on
        // the server.
        [Fact]
        public void Rollover_from_the_prior_year()
        {
            using (var session = new WorkpapersSession(_server))
            {
                session.WriteCloudCatalogue();
                var priorPath = session.CreateWorkpaper("prior.xlsx", b =>
                {
                    // A value in B4 lets the test confirm later that the prior-year sheet's
                    // content was copied, not a fresh template.
                    b.AddWorksheet("A1 Bank Rec").Cell("B4").Value = 1234.5;
                    b.AddWorksheet("Old notes");
                    var index = b.Worksheet("Index");
                    index.Row(2).InsertRowsAbove(3);
                    // Rows 2 and 3 carry "P" in the rollover column and row 4 carries "O"; the
                    // assertions expect only the "P" rows to be rolled over.
                    Row(index, 2, "A1", "A1 Bank Rec", "AddA", "Worksheet", WorkpapersSession.BankId.ToString(), "P");
                    Row(index, 3, "A2", "Engagement letter", "AddA", "Link", null, "P");
                    index.Cell(3, 1).SetHyperlink(new ClosedXML.Excel.XLHyperlink(new Uri("http://127.0.0.1/docs/engagement.pdf")));
                    Row(index, 4, "A3", "Old notes", "AddA", "Worksheet", null, "O");
                });
                session.Open(session.CreateWorkpaper("current.xlsx"));
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);
                var destination = session.Workbook;

                var prior = session.Excel.Workbooks.Open(priorPath);
                var priorIndex = (Excel.Worksheet)prior.Worksheets["Index"];
                var bankId = ((Excel.Worksheet)prior.Worksheets["A1 Bank Rec"]).GetSheetId();
                // Column E is Ref. The prior Index is given its sheets' ids only after Excel opens
                // the file, when GetSheetId can read them.
                priorIndex.Range["E2"].Value2 = bankId;
                priorIndex.Range["E4"].Value2 = ((Excel.Worksheet)prior.Worksheets["Old notes"]).GetSheetId();
                var priorId = WorkpaperService.GetWorkpaperId(prior).Value;
                Directory.CreateDirectory(Path.Combine(_server.DataFolder, "store", "workpaperitems"));
                // An open workpaper item on the server, tied to the prior workbook's id and its
                // bank sheet, which rollover should move.
                File.WriteAllText(Path.Combine(_server.DataFolder, "store", "workpaperitems", Guid.NewGuid() + ".json"),
                    $"{{\"WorkpaperId\":\"{priorId}\",\"SheetId\":\"{bankId}\",\"Title\":\"Query\",\"Status\":1,\"Conversation\":{{\"Messages\":[]}}}}");
                destination.Activate();

                var parameters = new AutoInsertUiParameters(destination);
                parameters.SetImportWorkbookName(WorkbookName.Create(priorPath, "prior.xlsx"));
                // Confirms that the chosen prior workbook is accepted as the source of opening
                // balances before suggestions are built.
                Assert.True(parameters.HasOpeningBalances);
                var builder = new AutoInsertSuggestionBuilder(AppState.WorksheetRepository.GetHouse(destination), destination)
                    .AddSuggestionsFromOpeningBalances(prior);
                // Groups can share a record, so Distinct keeps each rolled-over row once.
                var records = builder.Build().SelectMany(g => g.AutoInserts).Distinct().ToList();
                Assert.Equal(new[] { "A1 Bank Rec", "Engagement letter" }, records.Select(r => r.DestinationRecord.VisibleTitle));

                string log;
                using (var processor = new AutoInsertProcessor(records, destination, prior))
                {
                    var progress = new Progress<double>();
                    // Templates are downloaded for the destination's period before Execute.
                    // Execute returns a log, which becomes the failure message below.
                    WorkpapersSession.Run(() => processor.DownloadTemplates(parameters.DestinationConfig.Period, progress));
                    log = WorkpapersSession.Run(() => processor.Execute(progress));
                }

                var index = session.Index;
                var bank = session.Workbook.Worksheets.Cast<Excel.Worksheet>().Single(w => w.Name.StartsWith("A1 Bank Rec"));
                Assert.True(session.Cell(index, 2, "Title") == "A1 Bank Rec", log);
                Assert.Equal(bank.GetSheetId(), session.Cell(index, 2, "Ref"));
                Assert.Equal(1234.5, ((Excel.Range)bank.Range["B4"]).Value2);
                Assert.Equal("Engagement letter", session.Cell(index, 3, "Title"));
                Assert.Equal("http://127.0.0.1/docs/engagement.pdf", ((Excel.Range)index.Cells[3, 1]).Hyperlinks[1].Address);
                // The two rolled rows fill rows 2 and 3, leaving AddA at row 4.
                Assert.Equal("AddA", session.Cell(index, 4, "Mode"));
                Assert.DoesNotContain("Old notes", session.Workbook.Worksheets.Cast<Excel.Worksheet>().Select(w => w.Name));

                var newId = WorkpaperService.GetWorkpaperId(destination).Value;
                // The moved item's file must now carry the new workbook's id and the copied
                // sheet's id.
                Assert.Contains(Directory.GetFiles(Path.Combine(_server.DataFolder, "store", "workpaperitems")).Select(File.ReadAllText),
                    item => item.Contains(newId.ToString()) && item.Contains(bank.GetSheetId()));
            }
        }

        /// <summary>
        /// Writes an Index row by column: 1 Links, 2 Title, 3 Mode, 4 WPType, 6 Template and 9
        /// rollover mark. Column 5, Ref, is left to callers that know a sheet id.
        /// </summary>
        private static void Row(ClosedXML.Excel.IXLWorksheet index, int row, string links, string title, string mode, string type, string template, string rollOver)
        {
            index.Cell(row, 1).Value = links;
            index.Cell(row, 2).Value = title;
            index.Cell(row, 3).Value = mode;
            index.Cell(row, 4).Value = type;
            index.Cell(row, 6).Value = template;
            index.Cell(row, 9).Value = rollOver;
        }

        // Suggestions: the trial balance's accounts go to the server, which suggests templates by
        // its rules and by the words of the templates' names; each account keeps its best
        // suggestion, tagged with where it came from.
        [Fact]
        public void Suggestions_from_the_server()
        {
            using (var session = new WorkpapersSession(_server))
            {
                session.WriteCloudCatalogue();
                Directory.CreateDirectory(Path.Combine(_server.DataFolder, "autoinsert"));
                // Both rules point at the Bank template: "bank fees" scores 0.9 and "debtors" 0.2,
                // so the low-scoring rule can lose to a better suggestion.
                File.WriteAllText(Path.Combine(_server.DataFolder, "autoinsert", "rules.json"),
                    $"[{{\"AccountNameContains\":\"bank fees\",\"WorkpaperTemplateId\":\"{WorkpapersSession.BankId}\",\"Score\":0.9}}," +
                    $"{{\"AccountNameContains\":\"debtors\",\"WorkpaperTemplateId\":\"{WorkpapersSession.BankId}\",\"Score\":0.2}}]");
                session.Open(session.CreateWorkpaper("tb.xlsx", b =>
                {
                    var index = b.Worksheet("Index");
                    index.Row(3).InsertRowsAbove(2);
                    // Two account rows, each with SortId in column 10, name in 11, "Detail" in 13
                    // and 1 in 14.
                    foreach (var (row, sortId, name) in new[] { (3, "100", "Trade debtors (1-1200)"), (4, "200", "Bank fees (6-1000)") })
                    {
                        index.Cell(row, 3).Value = "AddA";
                        index.Cell(row, 10).Value = sortId;
                        index.Cell(row, 11).Value = name;
                        index.Cell(row, 13).Value = "Detail";
                        index.Cell(row, 14).Value = 1;
                    }
                }, "Connected_Workpaper"));
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);

                var builder = new AutoInsertSuggestionBuilder(AppState.WorksheetRepository.GetHouse(session.Workbook), session.Workbook);
                var suggestions = WorkpapersSession.Run(builder.GetAiSuggestionsAsync);
                var records = builder.AddSuggestionsFromAi(suggestions).Build().SelectMany(g => g.AutoInserts).ToList();

                // Account 200 keeps the Bank Reconciliation rule match. Account 100's 0.2 rule
                // match gives way to a Trade Debtors suggestion found by name. Sorting the strings
                // makes the check independent of result order.
                Assert.Equal(new[] { "100 Trade Debtors AutoInsertAi", "200 Bank Reconciliation AutoInsertRule" },
                    records.Select(r => $"{r.DestinationRecord.SortId} {r.Template.Title} {r.Source}").OrderBy(r => r));
            }
        }

        // Rollover choices: rows marked not to roll over, templates that do not roll over and
        // second copies of a single-instance template are left out; a single-instance template
        // already in the workbook is rolled into that sheet when its template is downloaded, and
        // otherwise the prior-year sheet is copied.
        [Fact]
        public void Rollover_choices()
        {
            using (var session = new WorkpapersSession(_server))
            {
                // The Debtors template gets a rollover value under which, as the assertions
                // expect, its row is not rolled over.
                session.WriteCloudCatalogue(debtorsRollOver: 3);
                var priorPath = session.CreateWorkpaper("prior-choices.xlsx", b =>
                {
                    var index = b.Worksheet("Index");
                    index.Row(2).InsertRowsAbove(4);
                    Row(index, 2, "A1", "Bank one", "AddA", "Worksheet", WorkpapersSession.BankId.ToString(), "P");
                    Row(index, 3, "A2", "Bank two", "AddA", "Worksheet", WorkpapersSession.BankId.ToString(), "P");
                    Row(index, 4, "B1", "Debtors", "AddB", "Worksheet", WorkpapersSession.DebtorsId.ToString(), "P");
                    Row(index, 5, "A3", "Council rates", "AddA", "Comment", null, "P");
                });
                session.Open(session.CreateWorkpaper("current-choices.xlsx", b =>
                {
                    b.Worksheet("Index").Row(2).InsertRowsAbove(1);
                    Row(b.Worksheet("Index"), 2, "A1", "Bank", "AddA", "Worksheet", WorkpapersSession.BankId.ToString(), "P");
                    // Column 5 (Ref) of the current Bank row holds "existing-bank", the sheet a
                    // single-instance template would roll into.
                    b.Worksheet("Index").Cell(2, 5).Value = "existing-bank";
                }));
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);
                var prior = session.Excel.Workbooks.Open(priorPath);
                session.Workbook.Activate();

                // Of the four prior rows only "Bank one" survives. "Bank two" is a second copy of
                // the Bank template, Debtors' template does not roll over, and the comment row is
                // left out too.
                var record = Assert.Single(new AutoInsertSuggestionBuilder(AppState.WorksheetRepository.GetHouse(session.Workbook), session.Workbook)
                    .AddSuggestionsFromOpeningBalances(prior).Build().SelectMany(g => g.AutoInserts).Distinct());

                Assert.Equal("Bank one", record.DestinationRecord.VisibleTitle);
                // The record takes the Ref of the Bank sheet already in the current workbook.
                Assert.Equal("existing-bank", record.Ref);
                Assert.Equal(AutoInsertMode.CopySheetFromPriorYear, record.InsertMode);
                record.DownloadTemplate = true;
                // InsertMode is derived from DownloadTemplate: false copies the prior-year sheet,
                // true rolls over into the existing sheet.
                Assert.Equal(AutoInsertMode.RolloverIntoExistingSheet, record.InsertMode);
            }
        }

        // Go_Command names: what follows "Go_Command." names the commands to run again, a name
        // such as Class.ImportProperty keeping its dot; other commands of the template do not run.
        [Theory]
        [InlineData("Go_Command.Class.ImportProperty", "ImportRentalProperty")]
        [InlineData("Go_Command.ImportDebtors.ImportCreditors", "ImportDebtors,ImportCreditors")]
        public void Go_Command_names_pick_the_commands(string hyperlink, string expected)
        {
            using (var session = new WorkpapersSession(_server))
            {
                // All three commands are in the template's list, so only the hyperlink name
                // decides which ones run.
                session.WriteCloudCatalogue("Class.ImportProperty, ImportDebtors, ImportCreditors");
                session.Open(session.CreateWorkpaper("commands.xlsx", b => b.AddWorksheet("Bank")));
                WorkpapersSession.Run(session.SignIn);
                WorkpapersSession.Run(session.LoadCatalogue);
                var bank = (Excel.Worksheet)session.Workbook.Worksheets["Bank"];
                var index = session.Index;
                index.Range["D2"].Value2 = "Worksheet";
                // Row 2 is tied to the Bank sheet and the Bank template, which is how the Go
                // commands find the template's command list.
                index.Range["E2"].Value2 = bank.GetSheetId();
                index.Range["F2"].Value2 = WorkpapersSession.BankId.ToString();

                // Without a connected source each import command fails, and its failure is logged
                // under its class name.
                var failed = new LogCollector();
                // No minimum level is set, so Serilog's default Information level applies; the
                // failure entries that carry a command are still collected.
                Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.Sink(failed).CreateLogger();
                WorkpapersSession.Run(() => UserActions.RunGoCommands((Excel.Range)bank.Range["A1"], hyperlink));

                // Commands are joined in logging order. The first case expects the single dotted
                // name Class.ImportProperty to log ImportRentalProperty; the second expects two
                // commands in hyperlink order.
                Assert.Equal(expected, string.Join(",", failed.Commands));
            }
        }

        /// <summary>
        /// Keeps every rendered message, and separately the value of any "command" property, so
        /// tests can check what ran without parsing text.
        /// </summary>
        private sealed class LogCollector : Serilog.Core.ILogEventSink
        {
            public System.Collections.Generic.List<string> Commands { get; } = new System.Collections.Generic.List<string>();

            public System.Collections.Generic.List<string> Messages { get; } = new System.Collections.Generic.List<string>();

            public void Emit(Serilog.Events.LogEvent logEvent)
            {
                Messages.Add(logEvent.RenderMessage());
                if (logEvent.Properties.TryGetValue("command", out var command))
                {
                    // A string scalar property renders with surrounding quotes, which are trimmed
                    // so the bare command name remains.
                    Commands.Add(command.ToString().Trim('"'));
                }
            }
        }
    }
}
