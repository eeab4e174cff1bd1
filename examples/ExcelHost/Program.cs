// Plays Excel's part for the add-in, and no more: creates the stand-in Excel application and the
// add-in's module as Add-in Express would, raises start-up, opens the workbook given, performs the
// user's actions given on the command line in order, saves the workbook and shuts down.
//
//   ExcelHost.exe book.xlsx [--save-as other.xlsx] [--addin file[=title]]... action...
//
//   --addin                registers an Excel add-in (not installed), as Excel's add-in list holds it
//   click:<control>        ribbon, backstage or cell-menu control by id (or caption): clicks a
//                          button, opens a backstage view
//   click:<control>=<n>    backstage radio group: chooses item n (0-based)
//   shortcut:<keys>        keyboard shortcut, as "Ctrl+Shift+Z"
//   select:<Sheet!A1>      activates the sheet and selects the range
//   dblclick:<Sheet!A1>    selects the cell and double-clicks it
//   follow:<Sheet!A1>      follows the cell's hyperlink
//   edit:<Sheet!A1>=<text> types text (a number, or a formula starting with =) into the cell
//   clipboard:<text>       puts text on the clipboard, as copying it in another program does
//   input:<answer>         queues the answer to the next InputBox
//   dialog:<answer>        queues the answer to the next built-in dialog
//   msgbox:<Yes|No|OK|...> queues the button pressed on the next message box (unanswered ones
//                          are dismissed as Cancel)
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Serilog;
using Workpapers.Next;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    internal static class Program
    {
        private static readonly TimeSpan SettleTimeout = TimeSpan.FromMinutes(2);
        private static readonly Queue<DialogResult> MessageBoxAnswers = new Queue<DialogResult>();
        private static HostSynchronizationContext _context;
        private static string _ribbon;
        private static string _active;

        [STAThread]
        private static int Main(string[] args)
        {
            // The add-in replaces this logger with its own when it initialises.
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

            string path = null;
            string saveAs = null;
            var actions = new List<string>();
            var addIns = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save-as" && i + 1 < args.Length)
                {
                    saveAs = args[++i];
                }
                else if (args[i] == "--addin" && i + 1 < args.Length)
                {
                    addIns.Add(args[++i]);
                }
                else if (path == null)
                {
                    path = args[i];
                }
                else
                {
                    actions.Add(args[i]);
                }
            }

            if (path == null)
            {
                Console.Error.WriteLine("Usage: ExcelHost.exe book.xlsx [--save-as other.xlsx] click:<id> shortcut:<keys> select:<Sheet!A1> "
                                        + "dblclick:<Sheet!A1> follow:<Sheet!A1> edit:<Sheet!A1>=<text> clipboard:<text> input:<answer> "
                                        + "dialog:<answer> msgbox:<button>");
                return 2;
            }

            // Excel's user-interface thread runs a message loop; the add-in's async handlers post
            // back to it.
            _context = new HostSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(_context);

            var messageBoxes = new System.Windows.Forms.Timer { Interval = 250 };
            messageBoxes.Tick += (s, e) => AnswerMessageBoxes();
            messageBoxes.Start();

            var failed = 0;
            var excel = new Excel.Application();
            foreach (var addIn in addIns)
            {
                var equals = addIn.IndexOf('=');
                var registered = excel.AddIns.Add(equals < 0 ? addIn : addIn.Substring(0, equals));
                registered.Title = equals < 0 ? registered.Title : addIn.Substring(equals + 1);
            }

            Log.Information("Host: loading the add-in");
            var module = new AddinModule();
            module.OnConnection(excel);
            Settle();
            module.OnStartupComplete();
            Settle();

            Log.Information("Host: opening {Path}", path);
            var workbook = excel.Workbooks.Open(path);
            Settle();
            LogState(excel, module);

            foreach (var action in actions)
            {
                Log.Information("Host: {Action}", action);
                try
                {
                    if (!Perform(excel, module, action))
                    {
                        failed++;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Host: {Action} failed", action);
                    failed++;
                }

                Settle();
                LogState(excel, module);
            }

            Log.Information("Host: saving {Path}", saveAs ?? path);
            if (saveAs != null)
            {
                workbook.SaveAs(System.IO.Path.GetFullPath(saveAs));
            }
            else
            {
                workbook.Save();
            }

            Settle();

            Log.Information("Host: shutting down");
            excel.Quit();
            Settle();
            module.OnBeginShutdown();
            Settle();
            module.OnDisconnection();
            messageBoxes.Stop();

            Log.Information("Host: done, {Failed} action(s) failed", failed);
            Log.CloseAndFlush();
            return failed == 0 ? 0 : 1;
        }

        private static bool Perform(Excel.Application excel, AddinModule module, string action)
        {
            var colon = action.IndexOf(':');
            var verb = colon < 0 ? action : action.Substring(0, colon);
            var argument = colon < 0 ? string.Empty : action.Substring(colon + 1);

            switch (verb)
            {
                case "click":
                    return Click(module, argument);
                case "shortcut":
                    if (!module.RaiseShortcut(argument))
                    {
                        Log.Warning("Host: no shortcut {Keys}", argument);
                        return false;
                    }

                    return true;
                case "select":
                    Select(excel, argument);
                    return true;
                case "dblclick":
                    Select(excel, argument);
                    excel.DoubleClick();
                    return true;
                case "follow":
                    Select(excel, argument);
                    GetRange(excel, argument).Hyperlinks[1].Follow();
                    return true;
                case "edit":
                    var equals = argument.IndexOf('=');
                    var cell = Select(excel, argument.Substring(0, equals));
                    var text = argument.Substring(equals + 1);
                    if (text.StartsWith("="))
                    {
                        cell.Formula = text;
                    }
                    else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    {
                        cell.Value2 = number;
                    }
                    else
                    {
                        cell.Value2 = text;
                    }

                    return true;
                case "clipboard":
                    Clipboard.SetText(argument);
                    return true;
                case "input":
                    excel.InputBoxAnswers.Enqueue(argument);
                    return true;
                case "dialog":
                    excel.DialogAnswers.Enqueue(argument);
                    return true;
                case "msgbox":
                    MessageBoxAnswers.Enqueue((DialogResult)Enum.Parse(typeof(DialogResult), argument, true));
                    return true;
                default:
                    Log.Warning("Host: unknown action {Action}", action);
                    return false;
            }
        }

        /// <summary>
        /// Finds the control by id (the tag of a cell-menu button), else by caption, and acts on it
        /// as the user's click does.
        /// </summary>
        private static bool Click(AddinModule module, string argument)
        {
            var equals = argument.LastIndexOf('=');
            var id = equals < 0 ? argument : argument.Substring(0, equals);
            var control = module.FindControl(id) ?? module.GetContainer().Components.Cast<Component>().FirstOrDefault(c =>
                (c as ADXRibbonComponent)?.Caption == id && !(c is ADXRibbonGroup) || (c as ADXCommandBarButton)?.Caption == id);

            switch (control)
            {
                case ADXRibbonButton button:
                    button.RaiseClick();
                    break;
                case ADXBackstageGroupButton button:
                    button.RaiseClick();
                    break;
                case ADXCommandBarButton button:
                    button.RaiseClick();
                    break;
                case ADXBackstageView view:
                    view.RaiseShow();
                    break;
                case ADXBackstageRadioGroup group when equals >= 0:
                    group.RaiseChange(int.Parse(argument.Substring(equals + 1), CultureInfo.InvariantCulture));
                    break;
                default:
                    Log.Warning("Host: no control {Control} to click", argument);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Logs what Excel shows when it has changed: the active cell, the status bar, the ribbon's
        /// and the File tab's groups shown, controls hidden and captions.
        /// </summary>
        private static void LogState(Excel.Application excel, AddinModule module)
        {
            var active = excel.ActiveCell == null ? "none" : ((Excel.Worksheet)excel.ActiveSheet).Name + "!" + excel.ActiveCell.get_Address(false, false);
            if (active + excel.StatusBar != _active)
            {
                Log.Information("Host: active cell {Active}, status bar {StatusBar}", active, excel.StatusBar);
                _active = active + excel.StatusBar;
            }

            var components = module.GetContainer().Components.Cast<Component>().ToList();
            var ribbon = "groups shown: " + string.Join(", ", components.OfType<ADXRibbonGroup>().Where(g => g.Visible).Select(g => g.Caption))
                         + "; hidden: " + string.Join(", ", components.OfType<ADXRibbonComponent>().Where(c => !c.Visible && !(c is ADXRibbonGroup)).Select(c => c.Caption ?? c.Id)
                             .Concat(components.OfType<ADXCommandBarButton>().Where(b => !b.Visible).Select(b => b.Caption)))
                         + "; captions: " + string.Join(", ", components.OfType<ADXRibbonComponent>().Where(c => c is ADXRibbonLabel || c is ADXBackstageLabelControl || c is ADXRibbonMenu)
                             .Select(c => c.Caption));
            if (ribbon != _ribbon)
            {
                Log.Information("Host: ribbon {Ribbon}", ribbon);
                _ribbon = ribbon;
            }
        }

        /// <summary>
        /// Activates the sheet of a "Sheet!A1" reference (the active sheet when none is named) and
        /// selects the range.
        /// </summary>
        private static Excel.Range Select(Excel.Application excel, string reference)
        {
            var range = GetRange(excel, reference);
            ((Excel.Worksheet)range.Worksheet).Activate();
            range.Select();
            return range;
        }

        private static Excel.Range GetRange(Excel.Application excel, string reference)
        {
            var bang = reference.LastIndexOf('!');
            var sheet = bang < 0
                ? (Excel.Worksheet)excel.ActiveSheet
                : (Excel.Worksheet)excel.ActiveWorkbook.Worksheets[reference.Substring(0, bang).Trim('\'')];
            return sheet.get_Range(reference.Substring(bang + 1));
        }

        /// <summary>
        /// Plays the user in front of a message box: logs it and presses the next queued button, or
        /// closes it (Cancel) when none is queued. Runs inside the box's own message loop; under Mono
        /// a message box is a form, with its text in msgbox_text.
        /// </summary>
        private static void AnswerMessageBoxes()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
            {
                var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);
                var answer = MessageBoxAnswers.Count > 0 ? MessageBoxAnswers.Dequeue() : DialogResult.Cancel;
                Log.Information("Host: message box {Caption}: {Text} -> {Answer}", form.Text, text, answer);
                form.DialogResult = answer;
            }
        }

        /// <summary>
        /// Runs the message loop until the add-in's posted work and async handlers have finished.
        /// </summary>
        private static void Settle()
        {
            var start = DateTime.UtcNow;
            var quietSince = start;
            while (DateTime.UtcNow - quietSince < TimeSpan.FromMilliseconds(300))
            {
                SynchronizationContext.SetSynchronizationContext(_context);
                Application.DoEvents();
                if (!_context.Idle)
                {
                    quietSince = DateTime.UtcNow;
                }

                if (DateTime.UtcNow - start > SettleTimeout)
                {
                    Log.Warning("Host: the add-in is still busy after {Timeout}; going on", SettleTimeout);
                    return;
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Posts to the message loop through Windows Forms' context, counting the async handlers
        /// running and the callbacks posted and not yet run, so the host knows when the add-in is idle.
        /// </summary>
        private sealed class HostSynchronizationContext : SynchronizationContext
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
        }
    }
}
