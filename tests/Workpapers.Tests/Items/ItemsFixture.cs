/*
 * Sets up a test server and signs a user in once, and builds the Excel workpapers the item tests
 * open. The constructor starts the server and points the add-in's API and identity settings at its
 * base URL. It then empties the cached licensing services so none keep the old address and resets
 * the worksheet repository. Only then does it sign in, throwing if that does not succeed within a
 * minute. CreateWorkpaper is static and needs no server: it writes a new xlsx with ClosedXML under
 * the temp folder, with workbook-level defined names for the cells it fills. Dispose stops the
 * server.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using ClosedXML.Excel;
using IxsaLia.Identity.DesktopClient;
using Workpapers.Next.Common;
using Workpapers.Tests.Identity;

namespace Workpapers.Tests.Items
{
    /// <summary>
    /// The stand-in server on a free port, the add-in's settings pointed at it, and a signed-in
    /// user whose refresh token sits where the add-in's own sign-in keeps it. Signing in is not
    /// licensing: AppState.Login still refuses.
    /// </summary>
    public sealed class ItemsFixture : IDisposable
    {
        public ItemsFixture()
        {
            Server = new WorkpapersServer();
            var settings = AppState.Settings.AppSettings.Settings;
            settings["ApiBaseUrl"].Value = Server.BaseUrl + "/";
            settings["IdentityServerUrl"].Value = Server.BaseUrl;
            // A licensing service made earlier holds the old identity server's address.
            ((IList)typeof(AppState).GetField("LicensingServices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            AppState.ResetWorksheetRepository();

            DesktopAuthClientTests.UseBrowser(Server.BrowserFolder);
            // The client talks to the server's base URL directly, with the client id and scope
            // taken from the same settings collection.
            var client = new AuthClient(Server.BaseUrl, settings["ClientId"].Value, settings["Scope"].Value, "SmartWorkpapersCredential", true);
            // Task.Run starts the sign-in on a pool thread, so blocking on it below cannot
            // deadlock against a captured synchronization context.
            var signIn = Task.Run(() => client.SignInAsync());
            // Wait returns false after sixty seconds, which leaves login null.
            var login = signIn.Wait(TimeSpan.FromSeconds(60)) ? signIn.Result : null;
            // Comparing with true covers both a null login from a timeout and a sign-in that
            // finished but was refused.
            if (login?.IsLoggedIn != true)
            {
                // A timeout has no login message, so the fixed text is used instead.
                throw new InvalidOperationException(login?.LoginMessage ?? "The sign-in did not finish.");
            }
        }

        public WorkpapersServer Server { get; }

        /// <summary>
        /// A workpaper registered under a new id: Home with the client, period, email and role
        /// names, Index, a Bank sheet, a Revenue sheet with categories, an Items sheet, and the
        /// summary, status log and item count sheets.
        /// </summary>
        public static string CreateWorkpaper(Guid workpaperId)
        {
            // A fresh name on every call, 32 hex digits with no hyphens, so workbooks made for
            // different tests never share a file.
            var path = Path.Combine(Path.GetTempPath(), "Items-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // The using block disposes the ClosedXML workbook after SaveAs has written it, leaving
            // the file free for Excel to open.
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                Add(home, 1, "Cl_Name", "Test Client");
                Add(home, 2, "Cl_Code", "TEST01");
                Add(home, 3, "PeriodEndDate", new DateTime(2026, 6, 30));
                Add(home, 4, "Cl_Email", "client@example.com");
                // The partner name and id are empty strings but still get defined names, so each
                // name resolves to a cell.
                Add(home, 5, "Firm_Partner", "");
                Add(home, 6, "Firm_PartnerId", "");

                var index = book.AddWorksheet("Index");
                // Only the header row is written here; tests add their own rows beneath it.
                var headers = new[] { "SortId", "Ref", "Title", "Links", "Mode", "WPType", "Template" };
                for (var i = 0; i < headers.Length; i++)
                {
                    index.Cell(1, i + 1).Value = headers[i];
                }

                var bank = book.AddWorksheet("Bank");
                bank.Cell("A1").Value = "Cash at bank";
                bank.Cell("B1").Value = 1234.5;

                var revenue = book.AddWorksheet("Revenue");
                revenue.Cell("A1").Value = "Category";
                revenue.Cell("B1").Value = "Balance";
                revenue.Cell("A2").Value = "Sales";
                revenue.Cell("B2").Value = 100;
                revenue.Cell("A4").Value = "Fees";
                revenue.Cell("B4").Value = 50;
                // The range takes in the blank A3, so the named list has an empty entry between
                // Sales and Fees.
                book.DefinedNames.Add("CategoryNamesList", revenue.Range("A2:A4"));

                var summary = book.AddWorksheet("HNSW_Summary");
                var summaryHeaders = new[] { "CategoryName", "WorkpaperName", "SheetId", "Template", "SumCriteria", "Balance" };
                for (var i = 0; i < summaryHeaders.Length; i++)
                {
                    summary.Cell(1, i + 1).Value = summaryHeaders[i];
                    // Row 2 is filled with stale text so that a refresh has old rows it must
                    // replace.
                    summary.Cell(2, i + 1).Value = "stale";
                }

                var log = book.AddWorksheet("HNSW_StatusLog");
                var logHeaders = new[] { "WorkpaperType", "UniqueRef", "Status", "UpdatedBy", "UpdatedTime", "LogType", "Content" };
                for (var i = 0; i < logHeaders.Length; i++)
                {
                    log.Cell(1, i + 1).Value = logHeaders[i];
                }

                // The items sheet made from template A13: one row of named columns per line.
                var items = book.AddWorksheet("Items");
                var itemColumns = new[] { "Items_Title", "Items_Detail", "Items_Author", "Items_Status" };
                for (var i = 0; i < itemColumns.Length; i++)
                {
                    // Each column name is defined on row 5 of columns A to D, so Items_Title is
                    // Items!A5 and Items_Status is Items!D5.
                    book.DefinedNames.Add(itemColumns[i], items.Cell(5, i + 1).AsRange());
                }

                var counts = book.AddWorksheet("HNSW_ItemsCount");
                // This header row must survive when the count rows are cleared.
                counts.Cell("A1").Value = "SheetId";
                counts.Cell("B1").Value = "Unresolved";
                counts.Cell("C1").Value = "Resolved";
                counts.Cell("D1").Value = "Total";

                var properties = book.AddWorksheet("DALDENO_Properties");
                // The workpaper id given by the caller is stored as text.
                Add(properties, 1, "BF_WorkpaperId", workpaperId.ToString());
                Add(properties, 2, "BF_ProductNumber", 12);
                Add(properties, 3, "BF_StarterVersion", "1.0.0.0");
                Add(properties, 4, "BF_DocumentType", "BF_Document");
                book.SaveAs(path);
            }

            return path;
        }

        /// <summary>
        /// Writes the label in column A and the value in column B of the given row, then defines
        /// the label as a workbook name pointing at that absolute B cell. For example, Add(home, 2,
        /// "Cl_Code", "TEST01") makes Cl_Code refer to Home!$B$2. XLCellValue converts implicitly
        /// from the strings, dates and numbers passed in.
        /// </summary>
        private static void Add(IXLWorksheet sheet, int row, string name, XLCellValue value)
        {
            sheet.Cell(row, 1).Value = name;
            sheet.Cell(row, 2).Value = value;
            sheet.Workbook.DefinedNames.Add(name, sheet.Name + "!$B$" + row);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
