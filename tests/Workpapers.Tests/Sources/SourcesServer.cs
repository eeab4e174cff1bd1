using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using IxsaLia.Identity.DesktopClient;
using Newtonsoft.Json;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.Services;
using Workpapers.Tests.Addin;
using Workpapers.Tests.Identity;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Sources
{
    /// <summary>
    /// The stand-in server with the add-in pointed at it and signed in (the licence is still
    /// refused), the stand-in Excel with the add-in started in it, and the user in front of the
    /// message boxes, who closes each one.
    /// </summary>
    public sealed class SourcesServer : IDisposable
    {
        public SourcesServer()
        {
            Server = new WorkpapersServer();
            var settings = AppState.Settings.AppSettings.Settings;
            settings["ApiBaseUrl"].Value = Server.BaseUrl + "/";
            settings["IdentityServerUrl"].Value = Server.BaseUrl;
            settings["siteBaseUrl"].Value = Server.BaseUrl;
            settings["AutoUpdateVersionPath"].Value = Server.BaseUrl + "/files/workpapers-version.json";
            // What the add-in built from the settings before this server started.
            ((IList)typeof(AppState).GetField("LicensingServices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(WorkpaperService).GetField("ApiService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ApiService());
            DesktopAuthClientTests.UseBrowser(Server.BrowserFolder);

            // The sign-in dialog is left open until the browser's redirect closes it.
            Run(async () =>
            {
                var signIn = await new AuthClient(Server.BaseUrl, settings["ClientId"].Value, settings["Scope"].Value, "SmartWorkpapersCredential", true).SignInAsync();
                Assert.True(signIn.IsLoggedIn, signIn.LoginMessage);
            }, false);
            Run(() =>
            {
                Excel = new Excel.Application();
                var module = new AddinModule();
                module.OnConnection(Excel);
                module.OnStartupComplete();
                return Task.CompletedTask;
            });
        }

        public WorkpapersServer Server { get; }

        public Excel.Application Excel { get; private set; }

        /// <summary>
        /// One accounting file of a connection (e.g. "xero", "myob-ar"), as the server reads it.
        /// </summary>
        public void WriteFile(string connection, string fileId, object ledger)
        {
            var folder = Path.Combine(Server.DataFolder, "connections", connection);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileId + ".json"), JsonConvert.SerializeObject(ledger));
        }

        /// <summary>
        /// Runs the add-in's async work as Excel's UI thread would: posted continuations run in the
        /// message loop pumped here.
        /// </summary>
        public void Run(Func<Task> body, bool closeDialogs = true)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) => CloseMessageBoxes();
            closer.Enabled = closeDialogs;
            try
            {
                var task = body();
                Pump(() => task.IsCompleted);
                Assert.True(task.IsCompleted, "The add-in's work did not finish.");
                task.GetAwaiter().GetResult();
            }
            finally
            {
                closer.Dispose();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Pump(Func<bool> done, int seconds = 60) => CountingContext.Pump(done, seconds);

        /// <summary>
        /// A workpaper of the product given (its BF_DocumentType) with the client and connection
        /// names on Home, the trial balance area on Index (headers in row 1, the format row 4 and
        /// the end row inside the TrialBalance name) and a "Trial Balance Import" sheet; opened in
        /// the stand-in Excel once the add-in has loaded it.
        /// </summary>
        public Excel.Workbook Open(string documentType, Action<XLWorkbook> fill = null)
        {
            var path = Path.Combine(Server.DataFolder, "Workpaper-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                var names = new[]
                {
                    "Cl_Name", "Cl_Code", "Cl_FileId", "Cl_FileName", "Cl_ABNTFN", "Cl_EntityType", "Cl_Contact", "Cl_Phone", "Cl_Email",
                    "Cl_Software", "Cl_SoftwareType", "Cl_SoftwareComparatives", "Cl_SoftwareVariance", "Cl_SoftwareUsername",
                    "Cl_SoftwarePassword", "Cl_DatasetId", "Cl_ComparativeDatasetId", "Cl_XPAImportMode", "PeriodStartDate", "PeriodEndDate",
                    "TrialBalance_LastImported"
                };
                for (var i = 0; i < names.Length; i++)
                {
                    home.Cell(i + 1, 1).Value = names[i];
                    book.DefinedNames.Add(names[i], home.Cell(i + 1, 2).AsRange());
                }

                var index = book.AddWorksheet("Index");
                var headers = new[] { "Links", "SortId", "SortOrder", "Level", "Formatting", "Mode", "Commands", "AccountName", "Balance", "Comparatives", "Variance", "VariancePercentages", "Expanded", "Notes", "Flag" };
                for (var i = 0; i < headers.Length; i++)
                {
                    index.Cell(1, i + 1).Value = headers[i];
                }

                index.Cell(4, 1).Value = "Trial Balance";
                index.Cell(6, 1).Value = "End";
                book.DefinedNames.Add("TrialBalance", index.Range("A4:O6"));

                var import = book.AddWorksheet("Trial Balance Import");
                import.Cell(1, 1).Value = "AccountNo";
                import.Cell(1, 2).Value = "AccountName";
                import.Cell(1, 3).Value = "Debit";
                import.Cell(1, 4).Value = "Credit";

                var properties = book.AddWorksheet("DALDENO_Properties");
                properties.Cell("A1").Value = "Document Type";
                properties.Cell("B1").Value = documentType;
                properties.Cell("B2").Value = 3;
                properties.Cell("B3").Value = "2.3";
                book.DefinedNames.Add("BF_DocumentType", properties.Range("B1"));
                book.DefinedNames.Add("BF_ProductNumber", properties.Range("B2"));
                book.DefinedNames.Add("BF_StarterVersion", properties.Range("B3"));
                book.DefinedNames.Add("BF_WorkpaperId", properties.Range("B4"));

                fill?.Invoke(book);
                book.SaveAs(path);
            }

            Excel.Workbook workbook = null;
            Run(() =>
            {
                workbook = Excel.Workbooks.Open(path);
                return Task.CompletedTask;
            });
            Pump(() => AppState.NamedRanges.ContainsKey(workbook.Name));
            return workbook;
        }

        /// <summary>
        /// Closes the message boxes open on this thread, as the user would; runs in their own
        /// message loop.
        /// </summary>
        private void CloseMessageBoxes()
        {
            AddinSession.AnswerMessageBoxes(null);

            // The sign-in the licence check asks for again (e.g. when the period changes) is
            // cancelled: the licence is refused whatever the answer.
            foreach (var form in Application.OpenForms.OfType<LoginMessageBox>().ToList())
            {
                Buttons(form).FirstOrDefault(b => b.Text == "Cancel")?.PerformClick();
            }
        }

        private static IEnumerable<Button> Buttons(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));

        public void Dispose()
        {
            Excel?.Quit();
            Server.Dispose();
        }
    }
}
