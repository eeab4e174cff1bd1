using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using IxsaLia.Identity.DesktopClient;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.Services;
using Workpapers.Tests.Addin;
using Workpapers.Tests.Identity;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Workpapers
{
    /// <summary>
    /// The add-in started in the stand-in Excel as Add-in Express would, its settings pointed at
    /// the stand-in server of the fixture, and a workpaper of the test's own open in it.
    /// </summary>
    internal sealed class WorkpapersSession : IDisposable
    {
        public const int ProductNumber = 12;
        public static readonly Guid BankId = new Guid("3f2b6a4e-1c8d-4d5e-9a7b-2c1d0e9f8a71");
        public static readonly Guid DebtorsId = new Guid("7a1c2e3f-4b5d-4e6f-8a9b-0c1d2e3f4a5b");

        private static readonly string[] IndexHeaders =
        {
            "Links", "Title", "Mode", "WPType", "Ref", "Template", "Commands", "Status", "RollOver", "SortId", "AccountName", "Notes", "Formatting", "Level"
        };

        private readonly SynchronizationContext _previous;
        private static readonly string[] SettingKeys = { "ApiBaseUrl", "IdentityServerUrl", "siteBaseUrl", "AutoUpdateVersionPath", "useCloud", "localPath" };

        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        private readonly System.Windows.Forms.Timer _messageBoxes = new System.Windows.Forms.Timer { Interval = 100 };

        public WorkpapersSession(WorkpapersServer server, bool cloud = true)
        {
            Server = server;
            Folder = Path.Combine(server.DataFolder, "books-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DesktopAuthClientTests.UseBrowser(server.BrowserFolder);

            var settings = AppState.Settings.AppSettings.Settings;
            foreach (var key in SettingKeys)
            {
                _settings[key] = settings[key].Value;
            }

            settings["ApiBaseUrl"].Value = server.BaseUrl + "/";
            settings["IdentityServerUrl"].Value = server.BaseUrl;
            settings["siteBaseUrl"].Value = server.BaseUrl;
            settings["AutoUpdateVersionPath"].Value = server.BaseUrl + "/files/workpapers-version.json";
            settings["useCloud"].Value = cloud ? "true" : "false";
            settings["localPath"].Value = Path.Combine(Folder, "local");
            ForgetLicensingServices();

            _previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Message boxes are answered Cancel, as the Excel host does, and kept.
            _messageBoxes.Tick += (s, e) => AddinSession.AnswerMessageBoxes(MessageBoxes);
            _messageBoxes.Start();
            Excel = new Excel.Application();
            Module = new AddinModule();
            Module.OnConnection(Excel);
            Module.OnStartupComplete();
        }

        public WorkpapersServer Server { get; }

        public List<string> MessageBoxes { get; } = new List<string>();

        public string Folder { get; }

        public Excel.Application Excel { get; }

        public AddinModule Module { get; }

        public Excel.Workbook Workbook { get; private set; }

        public Excel.Worksheet Index => (Excel.Worksheet)Workbook.Worksheets["Index"];

        /// <summary>
        /// Opens a workpaper made by <see cref="CreateWorkpaper"/> and waits for its first-load
        /// steps.
        /// </summary>
        public Excel.Workbook Open(string path)
        {
            Workbook = Excel.Workbooks.Open(path);
            var name = Workbook.Name;
            Pump(() => AppState.NamedRanges.ContainsKey(name) && AppState.WorkbookConfig.WorkbookName == name);
            // The rest of the first-load steps (going to Home among them) are let finish.
            CountingContext.Pump(() => false, 1);
            Workbook.Activate();
            return Workbook;
        }

        /// <summary>
        /// Signs the add-in's user in through the system browser (the browser stand-in); the
        /// licence the server then refuses is not asked for.
        /// </summary>
        public async Task SignIn()
        {
            var client = (AuthClient)typeof(LicensingService).GetField("_authClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppState.LicensingService);
            var details = await client.SignInAsync();
            if (!details.IsLoggedIn)
            {
                throw new InvalidOperationException(details.LoginMessage);
            }
        }

        /// <summary>
        /// The catalogue as the house loads it once its licence check has passed.
        /// </summary>
        public async Task LoadCatalogue()
        {
            var house = AppState.TemplatesHouse;
            house.ErrorLoadingWorksheets = string.Empty;
            await AppState.WorksheetRepository.LoadAvailableWorksheetsAsync(house);
        }

        /// <summary>
        /// Writes the server's catalogue and its workbooks: Bank Reconciliation (section A) and
        /// Debtors (section B).
        /// </summary>
        public void WriteCloudCatalogue(string bankCommands = "LinkWorksheetTitle", int debtorsRollOver = 1)
        {
            var templates = Path.Combine(Server.DataFolder, "templates");
            Directory.CreateDirectory(templates);
            CreateTemplate(Path.Combine(templates, "bank.xlsx"), "Bank Rec");
            CreateTemplate(Path.Combine(templates, "debtors.xlsx"), "Debtors");
            File.WriteAllText(Path.Combine(templates, "catalogue.json"), "[" +
                Template(BankId, "Bank Reconciliation", "Bank Rec", "A", bankCommands, "bank.xlsx", 2) + "," +
                Template(DebtorsId, "Trade Debtors", "Debtors", "B", "", "debtors.xlsx", debtorsRollOver) + "]");
        }

        private static string Template(Guid id, string title, string shortName, string section, string commands, string file, int rollOver) =>
            $"{{\"Id\":\"{id}\",\"Title\":\"{title}\",\"Name\":\"{title}\",\"ShortName\":\"{shortName}\",\"Reference\":\"{section}1\",\"ProductNumber\":{ProductNumber}," +
            $"\"Section\":{{\"Id\":\"{Guid.NewGuid()}\",\"Name\":\"{section}\",\"Reference\":\"{section}\"}},\"Commands\":\"{commands}\"," +
            $"\"RollOverOption\":{rollOver},\"AllowAiAutoInsertSuggestion\":true,\"IsActive\":true,\"File\":\"{file}\"}}";

        /// <summary>
        /// A template workbook: one sheet holding a Tm_Status and a Tm_WorksheetTitle cell.
        /// </summary>
        public static void CreateTemplate(string path, string sheetName)
        {
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet(sheetName);
                sheet.Cell("A1").Value = "Status";
                sheet.Cell("B1").Value = "In Progress";
                sheet.DefinedNames.Add("Tm_Status", $"'{sheetName}'!$B$1");
                sheet.Cell("A2").Value = "Title";
                sheet.DefinedNames.Add("Tm_WorksheetTitle", $"'{sheetName}'!$B$2");
                book.SaveAs(path);
            }
        }

        /// <summary>
        /// An Index-mode workpaper (unless another document type is given): properties, Home (period end 30 June 2026), Index with an add
        /// row for sections A and B, and the sheets given.
        /// </summary>
        public string CreateWorkpaper(string name, Action<XLWorkbook> more = null, string documentType = "BF_Document")
        {
            var path = Path.Combine(Folder, name);
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                home.Cell("B2").Value = "Test Client";
                home.Cell("B3").Value = new DateTime(2026, 6, 30);
                book.DefinedNames.Add("Cl_Name", home.Range("B2"));
                book.DefinedNames.Add("PeriodEndDate", home.Range("B3"));

                var index = book.AddWorksheet("Index");
                for (var i = 0; i < IndexHeaders.Length; i++)
                {
                    index.Cell(1, i + 1).Value = IndexHeaders[i];
                }

                index.Cell(2, 3).Value = "AddA";
                index.Cell(3, 3).Value = "AddB";

                var properties = book.AddWorksheet("DALDENO_Properties");
                properties.Cell("B1").Value = documentType;
                properties.Cell("B2").Value = ProductNumber;
                properties.Cell("B3").Value = "2.2";
                book.DefinedNames.Add("BF_DocumentType", properties.Range("B1"));
                book.DefinedNames.Add("BF_ProductNumber", properties.Range("B2"));
                book.DefinedNames.Add("BF_StarterVersion", properties.Range("B3"));
                properties.Cell("B5").Value = Guid.NewGuid().ToString();
                book.DefinedNames.Add("BF_WorkpaperId", properties.Range("B5"));
                more?.Invoke(book);
                book.SaveAs(path);
            }

            return path;
        }

        /// <summary>
        /// Runs the posted continuations of the add-in's async handlers until the condition holds.
        /// </summary>
        public static void Pump(Func<bool> done) => CountingContext.Pump(done, 30);

        /// <summary>
        /// Waits for a task of the add-in while its posted continuations run.
        /// </summary>
        public static T Run<T>(Func<Task<T>> action)
        {
            var task = action();
            Pump(() => task.IsCompleted);
            Assert.True(task.IsCompleted, "The add-in's work did not finish.");
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> action) => Run(async () => { await action(); return true; });

        /// <summary>
        /// Hands a panel's choice to the add-in, as the task pane does, and waits for the insert.
        /// </summary>
        public void Add(global::Workpapers.Next.Model.WorkpaperSelectionResult selection)
        {
            if (!Run(() => Utils.HandleUiResponse(selection)))
            {
                throw new InvalidOperationException("Nothing was inserted: " + string.Join(" / ", MessageBoxes));
            }
        }

        public string Cell(Excel.Worksheet sheet, int row, string header)
        {
            for (var column = 1; column <= 20; column++)
            {
                if (Convert.ToString(((Excel.Range)sheet.Cells[1, column]).Value2) == header)
                {
                    return Convert.ToString(((Excel.Range)sheet.Cells[row, column]).Value2);
                }
            }

            return null;
        }

        public void Dispose()
        {
            _messageBoxes.Dispose();
            Excel.Quit();
            SynchronizationContext.SetSynchronizationContext(_previous);
            // The settings go back as they were for the tests that follow.
            foreach (var setting in _settings)
            {
                AppState.Settings.AppSettings.Settings[setting.Key].Value = setting.Value;
            }

            ForgetLicensingServices();
        }

        /// <summary>
        /// Licensing services keep the identity server they were made with, and the catalogue
        /// repository the API's address and the cloud setting.
        /// </summary>
        private static void ForgetLicensingServices()
        {
            ((System.Collections.IList)typeof(AppState).GetField("LicensingServices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            AppState.ResetWorksheetRepository();
        }
    }
}
