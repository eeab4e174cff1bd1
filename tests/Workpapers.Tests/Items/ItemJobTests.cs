using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Users;
using Workpapers.Next.Views.WorkpaperItem;
using Workpapers.Next.Views.WorkpaperItems;
using Workpapers.Tests.Identity;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Window = System.Windows.Window;

namespace Workpapers.Tests.Items
{
    /// <summary>
    /// The item jobs through the view models, commands and services as the add-in joins them,
    /// against the stand-in server. The windows are never shown (WPF does not run under Mono);
    /// where a command starts with AppState.Login, which the stand-in always refuses, the test runs
    /// the code that follows the check.
    /// </summary>
    [Collection("Items")]
    public class ItemJobTests : IClassFixture<ItemsFixture>, IDisposable
    {
        private readonly ItemsFixture _fixture;
        private readonly Guid _workpaperId = Guid.NewGuid();
        private readonly string _path;
        private readonly Excel.Application _excel;
        private readonly Excel.Workbook _workbook;
        private readonly Excel.Worksheet _bank;
        private readonly WorkpaperItemService _service = new WorkpaperItemService();

        public ItemJobTests(ItemsFixture fixture)
        {
            _fixture = fixture;
            _path = ItemsFixture.CreateWorkpaper(_workpaperId);
            _excel = new Excel.Application();
            _workbook = _excel.Workbooks.Open(_path);
            _bank = (Excel.Worksheet)_workbook.Worksheets["Bank"];
            // As the add-in does when the workbook is activated. The user's access token is fetched
            // once here, before the add-in's own start-up sign-in could race it for the refresh
            // token (which the server takes once).
            AppState.WorkbookConfig = AppState.GetWorkbookConfig(_workbook);
            Assert.True(Task.Run(() => AppState.LicensingService.GetTokenAsync()).Result.IsSuccess);
            new AddinModule().OnConnection(_excel);
        }

        public void Dispose()
        {
            _excel.Quit();
            File.Delete(_path);
        }

        // A new item on a cell; the cell gets a name from the title, a hyperlink to it and a
        // border, and the item is stored with that name, which Go_Item_<name> then finds.
        [Fact]
        public async Task Create_item_on_a_cell()
        {
            var cell = _bank.Range["B1"];
            var viewModel = new WorkpaperItemViewModel(new Window(), cell);
            Assert.True(viewModel.IsAdd);
            Assert.Equal(_workpaperId, viewModel.WorkpaperId);
            viewModel.Title = "Bank fees & charges";
            viewModel.Description = "Fees look high";

            await SaveAfterLicenceCheck(viewModel);

            Assert.False(viewModel.IsAdd);
            var name = _bank.Names.Cast<Excel.Name>().Single(n => n.Name == "Bank!Go_Item_Bankfeescharges");
            Assert.Equal("$B$1", name.RefersToRange.Address);
            Assert.Equal("Bank!Go_Item_Bankfeescharges", cell.Hyperlinks[1].SubAddress);
            Assert.Equal((int)Excel.XlLineStyle.xlContinuous, cell.Borders[Excel.XlBordersIndex.xlEdgeTop].LineStyle);
            Assert.Equal((int)Excel.XlLineStyle.xlContinuous, cell.Borders[Excel.XlBordersIndex.xlEdgeLeft].LineStyle);
            Assert.Equal(1234.5, cell.Value2);

            var stored = await _service.GetWorkpaperItemFromRange(_workpaperId, _bank.GetSheetId(), "Go_Item_Bankfeescharges");
            Assert.Equal(viewModel.Id, stored.Id);
            Assert.Equal("Bank fees & charges", stored.Title);
            Assert.Equal(WorkpaperItemType.Comment, stored.ItemType);
            Assert.Equal(WorkpaperItemStatus.Created, stored.Status);

            // A second item of the same title on an empty cell: the name gets a suffix and the cell
            // a link text.
            var empty = _bank.Range["C5"];
            var second = new WorkpaperItemViewModel(new Window(), empty) { Title = "Bank fees & charges" };
            await SaveAfterLicenceCheck(second);
            Assert.Equal("Bank!Go_Item_Bankfeescharges_1", empty.Hyperlinks[1].SubAddress);
            Assert.Equal("Item Link", empty.Value2);
        }

        // The item Go_Item_<name> opens is edited and saved, and a message posted to it.
        [Fact]
        public async Task Edit_item_and_post_message()
        {
            var sheetId = _bank.GetSheetId();
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = sheetId, Range = "Go_Item_Fees", Title = "Fees", ItemType = WorkpaperItemType.ReviewPoint });

            // UserActions.EditWorkpaperItem(cell, "Go_Item_Fees") after its licence check:
            var item = await _service.GetWorkpaperItemFromRange(_workpaperId, sheetId, "Go_Item_Fees");
            item.SheetName = new SheetName { Id = sheetId, Name = _bank.Name };
            var viewModel = new WorkpaperItemViewModel(new Window(), item, _workbook);
            Assert.False(viewModel.IsAdd);
            Assert.True(viewModel.ShowAttentionOf);
            viewModel.Title = "Fees checked";
            viewModel.Status = WorkpaperItemStatus.InProgress;
            await SaveAfterLicenceCheck(viewModel);

            viewModel.NewMessage = "Please send the bank statement";
            viewModel.PostMessageCommand.Execute(null);
            await WaitFor(() => viewModel.Messages?.Any() == true);

            Assert.Null(viewModel.ErrorMessage);
            Assert.Null(viewModel.NewMessage);
            var message = viewModel.Messages.Single();
            Assert.Equal("Please send the bank statement", message.Content);
            var stored = await _service.GetWorkpaperItem(item.Id);
            Assert.Equal("Fees checked", stored.Title);
            Assert.Equal(WorkpaperItemStatus.InProgress, stored.Status);
            Assert.Equal("Go_Item_Fees", stored.Range);
        }

        // Manage Items lists the sheet's items, goes to one, sets the status of the selected ones,
        // deletes one, and drafts an email of the selected ones as a mailto link when there is no
        // Outlook.
        [Fact]
        public async Task Manage_items()
        {
            var sheetId = _bank.GetSheetId();
            _bank.Names.Add("Go_Item_Cash", _bank.Range["B1"]);
            var linked = new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = sheetId, Range = "Go_Item_Cash", Title = "Cash & bank", Description = "Agree to statement", ItemType = WorkpaperItemType.ClientQuery };
            var plain = new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = sheetId, Title = "Interest", ItemType = WorkpaperItemType.Comment };
            await _service.SaveItem(linked);
            await _service.SaveItem(plain);
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = "other", Title = "Elsewhere" });

            var window = new Window();
            var closed = false;
            window.Closed += (s, e) => closed = true;
            var viewModel = new WorkpaperItemsViewModel(window, _bank);
            await viewModel.LoadData();
            Assert.Null(viewModel.ErrorMessage);
            Assert.Equal(new[] { "Cash & bank", "Interest" }, viewModel.Items.Select(i => i.Title).OrderBy(t => t));
            Assert.All(viewModel.Items, i => Assert.Equal("Bank", i.SheetName.Name));

            Assert.Equal("Home", ((Excel.Worksheet)_excel.ActiveSheet).Name);
            viewModel.GoToItemCommand.Execute(viewModel.Items.Single(i => i.Id == linked.Id));
            Assert.Equal("Bank", ((Excel.Worksheet)_excel.ActiveSheet).Name);
            Assert.Equal("$B$1", _excel.ActiveCell.Address);
            Assert.True(closed);

            foreach (var item in viewModel.Items)
            {
                item.IsSelected = true;
            }

            Assert.True(viewModel.SetStatusCommand.CanExecute("Resolved"));
            // SetStatusCommand after its licence check:
            await _service.BulkUpdateStatus(viewModel.SelectedItems(), WorkpaperItemStatus.Resolved);
            await viewModel.LoadData();
            Assert.All(viewModel.Items, i => Assert.Equal(WorkpaperItemStatus.Resolved, i.Status));

            // DraftEmailCommand after its licence check:
            viewModel.Items.Single(i => i.Id == linked.Id).IsSelected = true;
            var body = new TextBuilder();
            foreach (var item in viewModel.SelectedItems())
            {
                body.AddBoldLine(item.Title);
                body.AddRegularLine(item.Description);
                body.AddBlankLine();
            }

            var mailto = await Opened(_fixture.Server.BrowserFolder, () => new EmailUtils().DraftEmail(_workbook.GetRangeValue("Cl_Email"), "Queries", body));
            Assert.Equal("mailto:client@example.com?subject=Queries&body=Cash%20%26%20bank%0AAgree%20to%20statement%0A%0A", mailto.Replace("%0D", ""));

            // DraftQueryCommand after its licence check: the same lines go to the clipboard, as text
            // and as HTML.
            string text = null, html = null;
            var sta = new Thread(() =>
            {
                body.CopyToClipboard();
                text = System.Windows.Forms.Clipboard.GetText();
                html = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.Html);
            });
            sta.SetApartmentState(ApartmentState.STA);
            sta.Start();
            sta.Join();
            Assert.Equal(body.ToString(), text);
            Assert.Contains("<b>Cash & bank</b><br />", html);

            // DeleteItemCommand after its licence check:
            await _service.DeleteItem(plain.Id);
            await viewModel.LoadData();
            Assert.Equal(linked.Id, viewModel.Items.Single().Id);
        }

        // Print Items writes every item of the workbook, each followed by its messages, onto the
        // workbook's sheet made from template A13.
        [Fact]
        public async Task Print_items_into_A13()
        {
            var templateId = Guid.NewGuid();
            Directory.CreateDirectory(Path.Combine(_fixture.Server.DataFolder, "templates"));
            File.WriteAllText(Path.Combine(_fixture.Server.DataFolder, "templates", "catalogue.json"), new JArray(new JObject
            {
                ["Id"] = templateId, ["Reference"] = "A13", ["Title"] = "Workpaper Items", ["ProductNumber"] = 12,
                ["Section"] = new JObject { ["Id"] = Guid.NewGuid(), ["Reference"] = "A", ["Name"] = "Administration" }
            }).ToString());
            var index = (Excel.Worksheet)_workbook.Worksheets["Index"];
            // SortId, Ref, Title, Links, Mode, WPType, Template
            var row = new object[] { 10, ((Excel.Worksheet)_workbook.Worksheets["Items"]).GetSheetId(), "Workpaper Items", "A", "Index", "Worksheet", templateId.ToString() };
            for (var i = 0; i < row.Length; i++)
            {
                ((Excel.Range)index.Cells[2, i + 1]).Value2 = row[i];
            }

            var fees = new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = _bank.GetSheetId(), Title = "Fees", Description = "Check fees", Status = WorkpaperItemStatus.InProgress };
            await _service.SaveItem(fees);
            await _service.PostMessage(fees.Id, "Statement attached");

            // The templates load after a licensed sign-in (TemplatesHouse.Initialise); this is what
            // runs after that check.
            await AppState.WorksheetRepository.LoadAvailableWorksheetsAsync(AppState.WorksheetRepository.GetHouse(_workbook));
            var viewModel = new WorkpaperItemsViewModel(new Window(), _workbook);
            await viewModel.LoadData();
            viewModel.PrintItemsCommand.Execute(null);
            var items = (Excel.Worksheet)_workbook.Worksheets["Items"];
            // The sheet is selected once the items are written.
            await WaitFor(() => ((Excel.Worksheet)_excel.ActiveSheet).Name == "Items");

            var lines = Enumerable.Range(5, 3).Select(r => string.Join("|", Enumerable.Range(1, 4).Select(c => Convert.ToString(((Excel.Range)items.Cells[r, c]).Value2)))).ToList();
            Assert.Equal(new[] { "Fees|Check fees||In Progress", "|Statement attached|Sam Preparer|", "|||" }, lines);
        }

        // OK on Manage Items writes the unresolved, resolved and total counts of each sheet into
        // HNSW_ItemsCount, dropping rows of a longer earlier list.
        [Fact]
        public async Task Item_counts_per_sheet()
        {
            var counts = (Excel.Worksheet)_workbook.Worksheets["HNSW_ItemsCount"];
            counts.Range["A2"].Value2 = "old";
            counts.Range["A3"].Value2 = "older";
            counts.Range["A4"].Value2 = "oldest";
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = "s1", Title = "a" });
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = "s1", Title = "b", Status = WorkpaperItemStatus.Resolved });
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = "s1", Title = "c", Status = WorkpaperItemStatus.InProgress });
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = _workpaperId, SheetId = "s2", Title = "d", Status = WorkpaperItemStatus.Resolved });
            await _service.SaveItem(new WorkpaperItemDto { WorkpaperId = Guid.NewGuid(), SheetId = "s1", Title = "another workpaper's" });

            var window = new Window();
            var closed = false;
            window.Closed += (s, e) => closed = true;
            var viewModel = new WorkpaperItemsViewModel(window, _workbook);
            await viewModel.LoadData();
            viewModel.OkCommand.Execute(null);
            await WaitFor(() => closed);

            var rows = Enumerable.Range(2, 3).Select(r => string.Join(",", Enumerable.Range(1, 4).Select(c => Convert.ToString(((Excel.Range)counts.Cells[r, c]).Value2)))).ToList();
            Assert.Equal(new[] { ",,,", "s1,2,1,3", "s2,0,1,1" }, rows.OrderBy(r => r));
        }

        // Go_SelectUser_Partner lists the active partners; the one chosen is written to
        // Firm_Partner and Firm_PartnerId as SelectUser does after its licence check.
        [Fact]
        public async Task Select_user_for_a_role()
        {
            var users = JArray.Parse(_fixture.Server.UsersJson);
            var partner = new JObject { ["Id"] = Guid.NewGuid(), ["GivenName"] = "Pat", ["Surname"] = "Partner", ["Email"] = "pat@example.com", ["IsPartner"] = true, ["Inactive"] = false };
            users.Add(partner);
            users.Add(new JObject { ["Id"] = Guid.NewGuid(), ["GivenName"] = "Jo", ["Surname"] = "Junior", ["Email"] = "jo@example.com", ["IsPartner"] = false, ["Inactive"] = false });
            users.Add(new JObject { ["Id"] = Guid.NewGuid(), ["GivenName"] = "Old", ["Surname"] = "Partner", ["Email"] = "old@example.com", ["IsPartner"] = true, ["Inactive"] = true });
            _fixture.Server.UsersJson = users.ToString();

            var viewModel = new UserSelectViewModel(null, "Partner");
            Assert.False(viewModel.OkCommand.CanExecute(null));
            await WaitFor(() => viewModel.Users != null);
            Assert.Equal(new[] { "pat@example.com", "sam@example.com" }, viewModel.Users.Select(u => u.Email).OrderBy(e => e));

            viewModel.SelectedUser = viewModel.Users.Single(u => u.Email == "pat@example.com");
            Assert.True(viewModel.OkCommand.CanExecute(null));
            RangeUtils.UpdateRange(_workbook, "Firm_Partner", viewModel.SelectedUser.FullName, UpdateValueType.Value);
            RangeUtils.UpdateRange(_workbook, "Firm_PartnerId", viewModel.SelectedUser.Id.ToString(), UpdateValueType.Value);

            Assert.Equal("Pat Partner", RangeUtils.GetRangeValue(_workbook, "Firm_Partner"));
            Assert.Equal((string)partner["Id"], RangeUtils.GetRangeValue(_workbook, "Firm_PartnerId"));
            // A matter for the partner now goes to the chosen partner by default.
            var item = new WorkpaperItemViewModel(new Window(), _bank.Range["B1"]) { ItemType = WorkpaperItemType.MatterForPartner };
            Assert.Equal(viewModel.SelectedUser.Id, item.AttentionOfId);
        }

        /// <summary>
        /// Save stops at AppState.Login, which the stand-in always refuses; this runs what follows
        /// the check in Save: the cell's name, hyperlink and border, then the item posted or put.
        /// </summary>
        private async Task SaveAfterLicenceCheck(WorkpaperItemViewModel viewModel)
        {
            Assert.False(viewModel.TestErrors());
            var type = typeof(WorkpaperItemViewModel);
            type.GetMethod("CreateRangeReference", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            T Private<T>(string name) => (T)type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewModel);
            var item = new WorkpaperItemDto
            {
                Id = viewModel.Id,
                WorkpaperId = viewModel.WorkpaperId.Value,
                ItemType = viewModel.ItemType,
                SheetId = Private<string>("SheetId"),
                Range = Private<string>("Range"),
                Title = viewModel.Title,
                Description = viewModel.Description,
                AuthorId = Private<Guid>("AuthorId"),
                AttentionOfId = viewModel.AttentionOfId,
                Status = viewModel.Status
            };
            await _service.SaveItem(item);
            type.GetProperty("Id").SetValue(viewModel, item.Id);
        }

        /// <summary>
        /// The URL handed to xdg-open (the system's handler for links) while the action runs.
        /// </summary>
        internal static async Task<string> Opened(string browserFolder, Action action)
        {
            var folder = Path.Combine(Path.GetTempPath(), "items-open-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var output = Path.Combine(folder, "opened.txt");
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\nprintf '%s' \"$1\" > \"" + output + ".tmp\"\nmv \"" + output + ".tmp\" \"" + output + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(folder, "xdg-open") + "\"").WaitForExit();
            DesktopAuthClientTests.UseBrowser(folder);
            try
            {
                action();
                await WaitFor(() => File.Exists(output));
                return File.ReadAllText(output);
            }
            finally
            {
                DesktopAuthClientTests.UseBrowser(browserFolder);
                Directory.Delete(folder, true);
            }
        }

        internal static async Task WaitFor(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < until, "Timed out");
                await Task.Delay(20);
            }
        }
    }
}
