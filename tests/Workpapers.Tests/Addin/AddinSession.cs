using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using ClosedXML.Excel;
using System.Threading.Tasks;
using CredentialManagement;
using IxsaLia.Identity.DesktopClient;
using Xunit;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.Services;
using Workpapers.Tests.Identity;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Addin
{
    /// <summary>
    /// The stand-in server on a free port with the add-in's settings pointed at it, the browser
    /// stand-in on PATH and no user signed in.
    /// </summary>
    public sealed class AddinServer : IDisposable
    {
        public AddinServer()
        {
            Server = new WorkpapersServer();
            var settings = AppState.Settings.AppSettings.Settings;
            settings["ApiBaseUrl"].Value = Server.BaseUrl + "/";
            settings["IdentityServerUrl"].Value = Server.BaseUrl;
            settings["AutoUpdateVersionPath"].Value = Server.BaseUrl + "/files/workpapers-version.json";
            // The workpaper service keeps the API address it was first made with.
            typeof(WorkpaperService).GetField("ApiService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ApiService());
            DesktopAuthClientTests.UseBrowser(Server.BrowserFolder);
            // The credential store is per user: a folder of this run's own keeps other runs' sign-ins out.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N")));
            SignOut();
        }

        public WorkpapersServer Server { get; }

        /// <summary>Signs in through the browser as the add-in's own sign-in does; that is not licensing.</summary>
        public void SignIn()
        {
            var settings = AppState.Settings.AppSettings.Settings;
            var client = new AuthClient(Server.BaseUrl, settings["ClientId"].Value, settings["Scope"].Value, "SmartWorkpapersCredential", true);
            var signIn = Task.Run(() => client.SignInAsync());
            Assert.True(signIn.Wait(TimeSpan.FromSeconds(60)) && signIn.Result.IsLoggedIn);
        }

        /// <summary>
        /// Forgets the stored sign-in and the licensing services, which hold the identity server's
        /// address and their sign-in state.
        /// </summary>
        public static void SignOut()
        {
            ((IList)typeof(AppState).GetField("LicensingServices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            new Credential { Target = "SmartWorkpapersCredential" }.Delete();
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// The add-in started in the stand-in Excel as the Excel host example starts it, with a workbook
    /// open; clicks and shortcuts are raised as the host raises them and waited on, and message
    /// boxes are answered (Cancel unless an answer is queued) and their texts kept.
    /// </summary>
    internal sealed class AddinSession : IDisposable
    {
        private readonly SynchronizationContext _previous = SynchronizationContext.Current;
        private readonly CountingContext _context = new CountingContext();
        private readonly System.Windows.Forms.Timer _messageBoxes = new System.Windows.Forms.Timer { Interval = 50 };

        public AddinSession(string path, params string[] addIns)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            _messageBoxes.Tick += (s, e) => AnswerMessageBoxes(MessageBoxes, Answers);
            _messageBoxes.Start();
            Excel = new Excel.Application();
            foreach (var addIn in addIns)
            {
                Excel.AddIns.Add(addIn).Title = "GalsaLia Smart Workpapers Formulas";
            }

            Module = new AddinModule();
            Module.OnConnection(Excel);
            Module.OnStartupComplete();
            Workbook = Excel.Workbooks.Open(path);
            Settle();
        }

        public Excel.Application Excel { get; }

        public AddinModule Module { get; }

        public Excel.Workbook Workbook { get; }

        public Queue<DialogResult> Answers { get; } = new Queue<DialogResult>();

        public List<string> MessageBoxes { get; } = new List<string>();

        public T Control<T>(string id) where T : Component => (T)Module.FindControl(id);

        /// <summary>Clicks the ribbon, backstage or cell-menu button with the caption.</summary>
        public void Click(string caption)
        {
            var components = Module.GetContainer().Components;
            var button = components.OfType<ADXCommandBarButton>().SingleOrDefault(b => b.Caption == caption);
            if (button != null)
            {
                button.RaiseClick();
            }
            else
            {
                var control = components.OfType<ADXRibbonComponent>().Single(c => c.Caption == caption && (c is ADXRibbonButton || c is ADXBackstageGroupButton));
                (control as ADXRibbonButton)?.RaiseClick();
                (control as ADXBackstageGroupButton)?.RaiseClick();
            }

            Settle();
        }

        public void ShowBackstage()
        {
            Module.GetContainer().Components.OfType<ADXBackstageView>().Single().RaiseShow();
            Settle();
        }

        public void Shortcut(string keys)
        {
            Module.RaiseShortcut(keys);
            Settle();
        }

        public Excel.Range Select(string reference)
        {
            var bang = reference.IndexOf('!');
            var sheet = (Excel.Worksheet)Workbook.Worksheets[reference.Substring(0, bang)];
            sheet.Activate();
            var range = sheet.get_Range(reference.Substring(bang + 1));
            range.Select();
            Settle();
            return range;
        }

        /// <summary>Pumps the message loop until the task is done, and returns its fault.</summary>
        public Exception Wait(Task task)
        {
            var clock = Stopwatch.StartNew();
            while (!task.IsCompleted && clock.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            Settle();
            return task.Exception?.InnerException;
        }

        public string ActiveSheet => ((Excel.Worksheet)Excel.ActiveSheet).Name;

        /// <summary>Saves the workbook and reads it back as the file holds it.</summary>
        public XLWorkbook Saved()
        {
            Workbook.Save();
            return new XLWorkbook(Workbook.FullName);
        }

        /// <summary>
        /// Runs the message loop until the add-in's async handlers have finished and nothing they
        /// posted is left.
        /// </summary>
        public void Settle() => _context.Settle(60);

        /// <summary>Waits for the first message box the add-in shows.</summary>
        public void WaitForMessageBox() => Wait(Task.Run(() => SpinWait.SpinUntil(() => MessageBoxes.Count > 0, 30000)));

        /// <summary>
        /// A workpaper: Home (Cl_Name, the software login), Index (its header row and rows of
        /// section A) and Bank, and the properties sheet with the id, product 12 and the starter
        /// version.
        /// </summary>
        public static string CreateWorkpaper(Guid id, string starterVersion = "1.0.0.0")
        {
            var path = Path.Combine(Path.GetTempPath(), "Addin-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                Add(home, 1, "Cl_Name", "Test Client");
                Add(home, 2, "Cl_SoftwareUsername", "user");
                Add(home, 3, "Cl_SoftwarePassword", "secret");

                var index = book.AddWorksheet("Index");
                var headers = new[] { "SortId", "Ref", "Title", "Links", "Mode", "WPType", "Template" };
                for (var i = 0; i < headers.Length; i++)
                {
                    index.Cell(1, i + 1).Value = headers[i];
                }

                for (var row = 2; row <= 6; row++)
                {
                    index.Cell(row, 5).Value = "AddA";
                }

                book.AddWorksheet("Bank").Cell("A1").Value = "Cash at bank";

                var properties = book.AddWorksheet("DALDENO_Properties");
                Add(properties, 1, "BF_WorkpaperId", id.ToString());
                Add(properties, 2, "BF_ProductNumber", 12);
                Add(properties, 3, "BF_StarterVersion", starterVersion);
                Add(properties, 4, "BF_DocumentType", "BF_Document");
                properties.Visibility = XLWorksheetVisibility.Hidden;
                home.SetTabActive();
                book.SaveAs(path);
            }

            return path;
        }

        private static void Add(IXLWorksheet sheet, int row, string name, XLCellValue value)
        {
            sheet.Cell(row, 2).Value = value;
            sheet.Workbook.DefinedNames.Add(name, sheet.Name + "!$B$" + row);
        }

        /// <summary>
        /// Answers the open message boxes (Cancel unless an answer is queued) and keeps their texts
        /// when a list is given. Under Mono a message box is a form, with its text in msgbox_text.
        /// </summary>
        internal static void AnswerMessageBoxes(List<string> texts, Queue<DialogResult> answers = null)
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
            {
                texts?.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.DialogResult = answers?.Count > 0 ? answers.Dequeue() : DialogResult.Cancel;
            }
        }

        public void Dispose()
        {
            var path = Workbook.FullName;
            Excel.Quit();
            Settle();
            _messageBoxes.Dispose();
            SynchronizationContext.SetSynchronizationContext(_previous);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Windows Forms' context, counting the async handlers running and the callbacks posted and
    /// not yet run.
    /// </summary>
    internal sealed class CountingContext : SynchronizationContext
    {
        private readonly WindowsFormsSynchronizationContext _messageLoop = new WindowsFormsSynchronizationContext();
        private int _pending;

        public bool Idle => Volatile.Read(ref _pending) == 0;

        public override void OperationStarted() => Interlocked.Increment(ref _pending);

        public override void OperationCompleted() => Interlocked.Decrement(ref _pending);

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _messageLoop.Post(s =>
            {
                try
                {
                    d(s);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }, state);
        }

        public override void Send(SendOrPostCallback d, object state) => _messageLoop.Send(d, state);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the message loop until the add-in's async handlers have finished and nothing they
        /// posted is left.
        /// </summary>
        public void Settle(int seconds)
        {
            var clock = Stopwatch.StartNew();
            var quiet = 0;
            while (quiet < 5 && clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Application.DoEvents();
                quiet = Idle ? quiet + 1 : 0;
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs the posted continuations of the add-in's async handlers until the condition holds.
        /// </summary>
        public static void Pump(Func<bool> done, int seconds)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
