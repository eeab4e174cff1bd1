using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Tests.Identity;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.CellActions
{
    /// <summary>
    /// Each cell action raised as the Excel host raises it (a followed hyperlink, a double-click,
    /// an edit or a selection) on a workpaper made here; actions behind the licence from the code
    /// after the check.
    /// </summary>
    [Collection("Addin")]
    public class CellActionTests
    {
        private static readonly string[] IndexHeaders = { "SortId", "Ref", "Title", "Status", "GL Code", "Sub Acc", "ReconcileTo", "Links", "WPType", "Mode", "StatusUpdatedBy" };

        /// <summary>
        /// An Index-mode workpaper: Index with one row for the Bank sheet, and Bank holding its
        /// status, account names, reconciliation fields and action links.
        /// </summary>
        private static void Workpaper(XLWorkbook book)
        {
            var index = book.AddWorksheet("Index");
            for (var i = 0; i < IndexHeaders.Length; i++)
            {
                index.Cell(1, i + 1).Value = IndexHeaders[i];
            }

            index.Cell("B2").Value = "Bank";
            index.Cell("C2").Value = "Bank reconciliation";
            index.Cell("D2").Value = "In Progress";
            index.Cell("H2").Value = "A1";
            index.Cell("I2").Value = "Worksheet";
            index.Cell("N1").Value = "Help";
            index.DefinedNames.Add("Tm_Help", index.Range("N1"));

            var bank = book.AddWorksheet("Bank");
            bank.Cell("A1").Value = "Index";
            bank.DefinedNames.Add("Tm_Index", bank.Range("A1"));
            CellActionsHost.Link(bank, "A2", "Go_Index");
            CellActionsHost.Link(bank, "A3", "Go_Help");
            CellActionsHost.Link(bank, "A4", "Go_Calculate\\Go_Index");
            CellActionsHost.Link(bank, "A6", "Go_SumRangeDetail_Total");
            bank.Cell("B3").Value = "In Progress";
            bank.DefinedNames.Add("Tm_Status", bank.Range("B3"));
            book.DefinedNames.Add("Tm_Account", bank.Range("B4"));
            book.DefinedNames.Add("Tm_Sub", bank.Range("B5"));
            bank.Cell("B6").Value = 100;
            bank.DefinedNames.Add("Reconcile_Cash_1", bank.Range("B6"));
            bank.Cell("B7").Value = 200;
            bank.DefinedNames.Add("Reconcile_Loan_1", bank.Range("B7"));
            bank.Cell("B9").FormulaA1 = "B6+B7";
            bank.DefinedNames.Add("Total", bank.Range("B9"));
        }

        // A link naming several actions runs each in order: Go_Calculate recalculates and reloads
        // the workbook's names, then Go_Index goes to the index.
        [Fact]
        public void Calculate_then_index()
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                host.Workbook.Names.Add("Added_Later", host.Range("Bank!B7"));

                host.Follow("Bank!A4");

                Assert.Contains("Added_Later", AppState.NamedRanges[host.Workbook.Name].Keys);
                Assert.Equal("Index", host.ActiveSheet);
            }
        }

        // Tick boxes and toggles, past the licence check, and the values they cycle through; a
        // locked cell on a protected sheet is left alone.
        [Theory]
        [InlineData("Go_TickBox_1", "O", "P,O,P")]
        [InlineData("Go_Toggle_1", "P", "W,O,P")]
        [InlineData("Go_Toggle_Yes_No_NA", "Yes", "No,NA,Yes")]
        [InlineData("Go_Toggle_Yes_No_NA", "Maybe", "Yes,No,NA")]
        public void Toggles_cycle(string action, string start, string expected)
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                var cell = host.Range("Bank!C1");
                cell.Value2 = start;
                string Switch()
                {
                    if (action.StartsWith("Go_TickBox"))
                    {
                        UserActions.SwitchTickBox(cell);
                    }
                    else
                    {
                        UserActions.SwitchCustomToggle(cell, action);
                    }

                    return (string)cell.Value2;
                }

                Assert.Equal(expected, string.Join(",", Enumerable.Range(0, 3).Select(i => Switch()).ToList()));

                host.Sheet("Bank").Protect();
                Assert.Equal(expected.Split(',').Last(), Switch());
            }
        }

        // Go_RollUp hides the rows between the next Tm_StartRollUp and Tm_EndRollUp; the second
        // click shows them again, save the rows whose BF_Hide flag is true.
        [Fact]
        public void Roll_up_hides_then_shows_unflagged_rows()
        {
            using (var host = new CellActionsHost(book =>
            {
                Workpaper(book);
                var sheet = book.AddWorksheet("RollUp");
                sheet.Cell("C1").Value = "BF_Hide";
                CellActionsHost.Link(sheet, "A2", "Go_RollUp_1");
                sheet.Cell("A9").Value = "after";
                sheet.DefinedNames.Add("Tm_StartRollUp_1", sheet.Range("A4"));
                sheet.DefinedNames.Add("Tm_EndRollUp_1", sheet.Range("A7"));
                sheet.Cell("C5").Value = "true";
            }))
            {
                host.Follow("RollUp!A2");
                Assert.Equal(new[] { false, true, true, true, true, false }, new[] { 3, 4, 5, 6, 7, 8 }.Select(r => host.RowHidden("RollUp", r)));

                host.Follow("RollUp!A2");
                Assert.Equal(new[] { false, false, true, false, false, false }, new[] { 3, 4, 5, 6, 7, 8 }.Select(r => host.RowHidden("RollUp", r)));
            }
        }

        /// <summary>
        /// A trial-balance workpaper: two accounts (Cash, collapsed; Loan, expanded) each with a
        /// workpaper row linked to a sheet holding reconciliation fields.
        /// </summary>
        private static void TrialBalance(XLWorkbook book)
        {
            var index = book.AddWorksheet("Index");
            var headers = new[] { "SortId", "Level", "Formatting", "AccountName", "Expanded", "Balance", "RelatedBalance", "Reconcile", "Reconciled", "ReconcileTo", "Notes", "Links", "Ref", "WPType" };
            for (var i = 0; i < headers.Length; i++)
            {
                index.Cell(1, i + 1).Value = headers[i];
            }

            foreach (var (row, sortId, account, expanded, sheet) in new[] { (2, "10", "Cash at bank (1-1100)", false, "BankRec"), (4, "20", "Loan (2-1000)", true, "LoanRec") })
            {
                index.Cell(row, 1).Value = sortId;
                index.Cell(row, 2).Value = 1;
                index.Cell(row, 3).Value = "Detail";
                CellActionsHost.Link(index, "D" + row, "Go_ExpandCollapse_" + sortId, account);
                index.Cell(row, 5).Value = expanded;
                index.Cell(row, 6).Value = 1500;
                index.Cell(row + 1, 1).Value = sortId;
                index.Cell(row + 1, 2).Value = 100;
                index.Cell(row + 1, 7).Value = 1500;
                index.Cell(row + 1, 11).Value = sheet;
                index.Cell(row + 1, 13).Value = sheet;
                index.Cell(row + 1, 14).Value = "Worksheet";

                var ws = book.AddWorksheet(sheet);
                ws.DefinedNames.Add("Tm_TBBalance", ws.Range("B1"));
                ws.Cell("B2").Value = 1500;
                ws.DefinedNames.Add("Reconcile_Statement_1", ws.Range("B2"));
                ws.DefinedNames.Add("Reconcile_Schedule_1", ws.Range("B3"));
            }

            index.Row(3).Hide();
            book.DefinedNames.Add("TrialBalance", index.Range("A2:N5"));
            index.Cell("P1").Value = 1;
            book.DefinedNames.Add("Options_Tolerance", index.Range("P1"));
            CellActionsHost.Link(index, "A8", "Go_ExpandAll");
            CellActionsHost.Link(index, "B8", "Go_CollapseAll");
        }

        // An account's Go_ExpandCollapse shows or hides its workpaper rows and keeps its Expanded
        // flag; Go_CollapseAll and Go_ExpandAll do it for every account.
        [Fact]
        public void Expand_and_collapse_trial_balance_rows()
        {
            using (var host = new CellActionsHost(TrialBalance, "Connected_Workpaper"))
            {
                bool[] State() => new[] { (bool)host.Range("Index!E2").Value2, host.RowHidden("Index", 3), (bool)host.Range("Index!E4").Value2, host.RowHidden("Index", 5) };

                host.Follow("Index!D2");
                Assert.Equal(new[] { true, false, true, false }, State());

                host.Follow("Index!D4");
                Assert.Equal(new[] { true, false, false, true }, State());

                host.Follow("Index!B8");
                Assert.Equal(new[] { false, true, false, true }, State());

                host.Follow("Index!A8");
                Assert.Equal(new[] { true, false, true, false }, State());
            }
        }

        // Go_Index on a sheet's link, and a double-click on its Tm_Index cell, go to Index.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Go_to_index(bool doubleClick)
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                if (doubleClick)
                {
                    host.DoubleClick("Bank!A1");
                }
                else
                {
                    host.Follow("Bank!A2");
                }

                Assert.Equal("Index", host.ActiveSheet);
            }
        }

        // Go_Help, and a double-click on the index's Tm_Help cell, open the help page in the system
        // browser (here a browser that notes the page and fetches it as the stand-in does).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Help_opens_the_help_page(bool doubleClick)
        {
            var browser = Path.Combine(Path.GetTempPath(), "CellActions-browser-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(browser);
            var opened = Path.Combine(browser, "opened.txt");
            File.WriteAllText(Path.Combine(browser, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> \"{opened}\"\nexec curl -sSL --max-time 60 -o /dev/null \"$1\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(browser, "xdg-open") + "\"").WaitForExit();
            DesktopAuthClientTests.UseBrowser(browser);

            try
            {
                using (var host = new CellActionsHost(Workpaper))
                {
                    if (doubleClick)
                    {
                        host.DoubleClick("Index!N1");
                    }
                    else
                    {
                        host.Follow("Bank!A3");
                    }

                    var until = System.Diagnostics.Stopwatch.StartNew();
                    var untilLimit = TimeSpan.FromSeconds(20);
                    while (!File.Exists(opened) && until.Elapsed < untilLimit)
                    {
                        System.Threading.Thread.Sleep(50);
                    }

                    Assert.StartsWith("https://support.", File.ReadAllText(opened));
                }
            }
            finally
            {
                Directory.Delete(browser, true);
            }
        }

        // Go_CalculateLoan goal-seeks Int_Rate so that Closing_Balance is nil, hides the rows
        // flagged in its Hide column and protects the sheet.
        [Fact]
        public void Calculate_loan_finds_the_rate()
        {
            using (var host = new CellActionsHost(book =>
            {
                Workpaper(book);
                var loan = book.AddWorksheet("Loan");
                loan.Cell("D1").Value = "Hide";
                loan.Cell("B2").Value = 10000;
                loan.Cell("B3").Value = 2500;
                loan.Cell("B4").Value = 0.2;
                loan.DefinedNames.Add("Int_Rate", loan.Range("B4"));
                for (var row = 5; row <= 9; row++)
                {
                    loan.Cell(row, 2).FormulaA1 = (row == 5 ? "B2" : "B" + (row - 1)) + "*(1+$B$4)-$B$3";
                }

                loan.DefinedNames.Add("Closing_Balance", loan.Range("B9"));
                loan.Cell("D6").Value = "true";
                loan.Cell("D7").Value = "false";
                CellActionsHost.Link(loan, "A11", "Go_CalculateLoan");
            }))
            {
                host.Follow("Loan!A11");

                Assert.Equal(0.0793, (double)host.Range("Loan!B4").Value2, 4);
                Assert.Equal(0d, (double)host.Range("Loan!B9").Value2, 2);
                Assert.True(host.RowHidden("Loan", 6));
                Assert.False(host.RowHidden("Loan", 7));
                Assert.True(host.Sheet("Loan").ProtectContents);
            }
        }

        // Go_ShowHideRows hides the rows whose BF_Hide is true and shows those whose flag is false,
        // unless a rolled-up group keeps them hidden; Go_ShowHideColumns does the same for the
        // columns flagged on row 1.
        [Fact]
        public void Show_and_hide_flagged_rows_and_columns()
        {
            using (var host = new CellActionsHost(book =>
            {
                Workpaper(book);
                var sheet = book.AddWorksheet("Flags");
                sheet.Cell("B1").Value = "BF_Hide";
                sheet.Cell("C1").Value = "true";
                sheet.Cell("D1").Value = "false";
                sheet.Column(4).Hide();
                CellActionsHost.Link(sheet, "A2", "Go_ShowHideRows");
                CellActionsHost.Link(sheet, "A8", "Go_ShowHideColumns");
                sheet.Cell("B3").Value = "true";
                sheet.Cell("B4").Value = "false";
                sheet.Cell("B5").Value = "false";
                sheet.Row(4).Hide();
                sheet.Row(5).Hide();
                sheet.DefinedNames.Add("Tm_StartRollUp_1", sheet.Range("A5"));
                sheet.DefinedNames.Add("Tm_EndRollUp_1", sheet.Range("A5"));
            }))
            {
                host.Follow("Flags!A2");
                Assert.Equal(new[] { true, false, true }, new[] { 3, 4, 5 }.Select(r => host.RowHidden("Flags", r)));

                host.Follow("Flags!A8");
                var sheet = host.Sheet("Flags");
                Assert.Equal(true, sheet.get_Range("C1").EntireColumn.Hidden);
                Assert.Equal(false, sheet.get_Range("D1").EntireColumn.Hidden);
            }
        }

        // Go_SumRangeDetail_<name> goes to the one range of that name.
        [Fact]
        public void Sum_range_detail_goes_to_the_named_range()
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                host.Follow("Bank!A6");

                Assert.Equal("Bank", host.ActiveSheet);
                Assert.Equal("$B$9", host.Excel.ActiveCell.get_Address());
            }
        }

        // A status chosen in the index goes to the sheet's Tm_Status and the log (the chat pane
        // lists the record's status log); GL code and sub account edits go to Tm_Account and
        // Tm_Sub.
        [Fact]
        public void Index_status_account_and_sub_account_edits()
        {
            using (var host = new CellActionsHost(book =>
            {
                Workpaper(book);
                var log = book.AddWorksheet("HNSW_StatusLog");
                var headers = new[] { "WorkpaperType", "UniqueRef", "Status", "UpdatedBy", "UpdatedTime", "LogType", "Created", "Content" };
                for (var i = 0; i < headers.Length; i++)
                {
                    log.Cell(1, i + 1).Value = headers[i];
                }
            }))
            {
                host.Edit("Index!D2", "Review");
                host.Edit("Index!E2", "1-1100");
                host.Edit("Index!F2", "S01");

                Assert.Equal("Review", host.Range("Bank!B3").Value2);
                Assert.Equal(Environment.UserName, host.Range("Index!K2").Value2);
                Assert.Equal("1-1100", host.Range("Bank!B4").Value2);
                Assert.Equal("S01", host.Range("Bank!B5").Value2);

                var record = new WorkpaperRecordRepository(host.Sheet("Index")).ReadFromRow(2);
                var logs = new StatusLogRepository(host.Workbook).GetLogs(record).ToList();
                Assert.Equal("Review", Assert.Single(logs).Status);
            }
        }

        // Selecting a record's ReconcileTo cell offers its sheet's reconciliation fields.
        [Fact]
        public void Reconcile_to_offers_the_sheets_fields()
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                host.Select("Index!G2");

                host.Workbook.Save();
                using (var book = new XLWorkbook(host.Workbook.FullName))
                {
                    Assert.Equal("\"Cash,Loan\"", book.Worksheet("Index").Cell("G2").GetDataValidation().Value);
                }
            }
        }

        // In a trial-balance workpaper, choosing a record's ReconcileTo links its sheet to the
        // index: the balance cell looks the account up and the index reconciles the field.
        [Fact]
        public void Reconcile_to_links_the_sheet()
        {
            using (var host = new CellActionsHost(TrialBalance, "Connected_Workpaper"))
            {
                host.Edit("Index!J3", "Statement");

                Assert.StartsWith("=VLOOKUP(10,Index!", (string)host.Range("BankRec!B1").Formula);
                Assert.Contains("BankRec!Reconcile_Statement_1", (string)host.Range("Index!H3").Formula);
                Assert.Equal(1d, host.Range("Index!I3").Value2);
            }
        }

        // A status chosen on a sheet's Tm_Status goes to its index row.
        [Fact]
        public void Sheet_status_goes_to_the_index()
        {
            using (var host = new CellActionsHost(Workpaper))
            {
                host.Edit("Bank!B3", "Complete");

                Assert.Equal("Complete", host.Range("Index!D2").Value2);
            }
        }

        // How a link's sub-address names actions: the part after the last "!", split on "\";
        // each name is an action exactly, or the action followed by "_" and more.
        [Theory]
        [InlineData("Go_Index", true)]
        [InlineData("Go_Index_2", true)]
        [InlineData("Links!Go_Index", true)]
        [InlineData("Go_Indexes", false)]
        [InlineData("Go_Indexes\\Go_Index", true)]
        public void Action_names(string subAddress, bool goesToIndex)
        {
            using (var host = new CellActionsHost(book =>
            {
                Workpaper(book);
                var links = book.AddWorksheet("Links");
                links.DefinedNames.Add(subAddress.Split('!').Last(), links.Range("A1"));
                links.Cell("A1").Value = "link";
                links.Cell("A1").SetHyperlink(new XLHyperlink(subAddress));
            }))
            {
                host.Follow("Links!A1");

                Assert.Equal(goesToIndex ? "Index" : "Links", host.ActiveSheet);
            }
        }
    }
}
