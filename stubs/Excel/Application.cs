// Stands in for Excel's Application object (Microsoft.Office.Interop.Excel: _Application and the
// Application coclass with AppEvents_Event). There is no Excel here: workbooks are ClosedXML
// workbooks opened from and saved to .xlsx, and the application raises Excel's application events
// as the stand-in's objects are used (open, activate, change, select, calculate, close...).
// A host plays the user: it creates `new Application()`, opens workbooks through Workbooks.Open,
// queues answers for InputBox and Dialogs (InputBoxAnswers, DialogAnswers), selects with
// Range.Select, double-clicks the active cell with DoubleClick and follows links with
// Hyperlink.Follow.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class _Application
    {
        internal readonly List<Workbook> OpenWorkbooks = new List<Workbook>();
        private Workbook _activeWorkbook;
        private object _statusBar = false;

        internal _Application()
        {
            Workbooks = new Workbooks((Application)this);
            AddIns = new AddIns();
            Dialogs = new Dialogs((Application)this);
        }

        /// <summary>Answers the host queues for InputBox, in order; an empty queue answers False (Cancel).</summary>
        public Queue<object> InputBoxAnswers { get; } = new Queue<object>();

        /// <summary>
        /// Answers the host queues for Dialogs[...].Show(), in order. False or null cancels. For
        /// xlDialogInsertHyperlink a string answer is the link the user enters for the selection:
        /// "#Sheet!A1" (a place in this workbook), "address" or "address#Sheet!A1".
        /// </summary>
        public Queue<object> DialogAnswers { get; } = new Queue<object>();

        public Workbooks Workbooks { get; }

        /// <summary>The range last copied with Copy(), which PasteSpecial and Insert paste; Excel's marching ants.</summary>
        internal Range CutCopyRange { get; set; }

        public AddIns AddIns { get; }

        public Dialogs Dialogs { get; }

        public Workbook ActiveWorkbook => _activeWorkbook;

        public object ActiveSheet => _activeWorkbook?.ActiveSheet;

        public Range ActiveCell => _activeWorkbook?.ActiveWorksheet?.ActiveCell;

        public object Selection => _activeWorkbook?.ActiveWorksheet?.SelectionRange;

        public Window ActiveWindow => _activeWorkbook?.Windows[1];

        public bool EnableEvents { get; set; } = true;

        public bool ScreenUpdating { get; set; } = true;

        public bool DisplayAlerts { get; set; } = true;

        public bool DisplayScrollBars { get; set; } = true;

        public bool DisplayStatusBar { get; set; } = true;

        public bool Interactive { get; set; } = true;

        /// <summary>True when the user started the application; a host that plays the user leaves it true.</summary>
        public bool UserControl { get; set; } = true;

        public double Left { get; set; }

        public double Top { get; set; }

        public double Width { get; set; } = 1024;

        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;

        /// <summary>Text shown in the status bar, or false when Excel shows its own messages.</summary>
        public object StatusBar
        {
            get => _statusBar;
            set => _statusBar = value is bool b && !b ? (object)false : value?.ToString() ?? (object)false;
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_SheetBeforeDoubleClickEventHandler SheetBeforeDoubleClick;
        public event AppEvents_SheetFollowHyperlinkEventHandler SheetFollowHyperlink;
        public event AppEvents_WindowActivateEventHandler WindowActivate;
        public event AppEvents_AfterCalculateEventHandler AfterCalculate;

        /// <summary>Recalculates every formula of every open workbook (ClosedXML evaluates them).</summary>
        public void Calculate()
        {
            foreach (var workbook in OpenWorkbooks.ToList())
            {
                workbook.Recalculate();
            }

            OnAfterCalculate();
        }

        public void CalculateFull()
        {
            Calculate();
        }

        /// <summary>Activates the sheet holding Reference (a Range, or an address: "Sheet!A1" or, as Excel takes it, "Sheet!R1C1") and selects it.</summary>
        public void Goto(object Reference = null, object Scroll = null)
        {
            Range range = Reference as Range;
            if (range == null && Reference is string address)
            {
                range = ResolveReference(System.Text.RegularExpressions.Regex.Replace(address, @"\bR(\d+)C(\d+)\b",
                    m => ClosedXML.Excel.XLHelper.GetColumnLetterFromNumber(int.Parse(m.Groups[2].Value)) + m.Groups[1].Value));
            }

            if (range == null)
            {
                throw new COMException("Reference is not valid.");
            }

            range.Worksheet.Activate();
            range.Select();
        }

        /// <summary>Returns the host's next queued answer, or false (Cancel) when none is queued.</summary>
        public object InputBox(string Prompt, object Title = null, object Default = null, object Left = null, object Top = null,
            object HelpFile = null, object HelpContextID = null, object Type = null)
        {
            if (InputBoxAnswers.Count == 0)
            {
                return false;
            }

            var answer = InputBoxAnswers.Dequeue();
            if (answer is string text && Type is int type && type == 8)
            {
                return ResolveReference(text);
            }

            return answer ?? false;
        }

        /// <summary>Double-clicks the active cell, as the user would: raises SheetBeforeDoubleClick on the application.</summary>
        public void DoubleClick()
        {
            var cell = ActiveCell ?? throw new COMException("There is no active cell.");
            var cancel = false;
            if (EnableEvents)
            {
                SheetBeforeDoubleClick?.Invoke(cell.Worksheet, cell, ref cancel);
            }
        }

        /// <summary>Closes every workbook without saving (each raises WorkbookBeforeClose).</summary>
        public void Quit()
        {
            foreach (var workbook in OpenWorkbooks.ToList())
            {
                workbook.Close(false);
            }
        }

        internal Range ResolveReference(string address)
        {
            return ResolveReferenceIn(_activeWorkbook ?? throw new COMException("No workbook is open."), address);
        }

        /// <summary>Resolves "A1", "Sheet!A1", "'[Book.xlsx]Sheet'!A1" or a name (sheet-level first) in the given workbook.</summary>
        internal Range ResolveReferenceIn(Workbook workbook, string address)
        {
            address = address.Trim().TrimStart('=');
            var bang = address.LastIndexOf('!');
            if (bang < 0)
            {
                var name = workbook.FindName(address, workbook.ActiveWorksheet);
                return name != null ? name.RefersToRange : workbook.ActiveWorksheet.get_Range(address);
            }

            var sheetName = address.Substring(0, bang).Trim('\'').Replace("''", "'");
            if (sheetName.StartsWith("[") && sheetName.Contains("]"))
            {
                var bookName = sheetName.Substring(1, sheetName.IndexOf(']') - 1);
                workbook = OpenWorkbooks.FirstOrDefault(w => string.Equals(w.Name, bookName, StringComparison.OrdinalIgnoreCase))
                           ?? throw new COMException("Reference is not valid: " + address);
                sheetName = sheetName.Substring(sheetName.IndexOf(']') + 1);
            }

            var sheet = workbook.FindSheet(sheetName) ?? throw new COMException("Reference is not valid: " + address);
            var local = sheet.FindLocalName(address.Substring(bang + 1));
            return local != null ? local.RefersToRange : sheet.get_Range(address.Substring(bang + 1));
        }

        internal void SetActiveWorkbook(Workbook workbook)
        {
            if (_activeWorkbook == workbook)
            {
                return;
            }

            _activeWorkbook = workbook;
            if (!EnableEvents)
            {
                return;
            }

            if (workbook != null)
            {
                WorkbookActivate?.Invoke(workbook);
                WindowActivate?.Invoke(workbook, workbook.Windows[1]);
            }
        }

        internal void AddOpened(Workbook workbook, bool isNew)
        {
            OpenWorkbooks.Add(workbook);
            var previous = _activeWorkbook;
            _activeWorkbook = workbook;
            if (EnableEvents && !isNew)
            {
                WorkbookOpen?.Invoke(workbook);
            }

            _activeWorkbook = previous;
            SetActiveWorkbook(workbook);
        }

        internal bool OnWorkbookBeforeClose(Workbook workbook)
        {
            var cancel = false;
            if (EnableEvents)
            {
                WorkbookBeforeClose?.Invoke(workbook, ref cancel);
            }

            return cancel;
        }

        internal void RemoveClosed(Workbook workbook)
        {
            OpenWorkbooks.Remove(workbook);
            if (_activeWorkbook == workbook)
            {
                _activeWorkbook = null;
                SetActiveWorkbook(OpenWorkbooks.LastOrDefault());
            }
        }

        internal void OnSheetActivate(Worksheet sheet)
        {
            if (!EnableEvents)
            {
                return;
            }

            SheetActivate?.Invoke(sheet);
        }

        internal void OnSheetChange(Range target)
        {
            var workbook = target.Worksheet.Workbook;
            workbook.Saved = false;
            if (!EnableEvents)
            {
                return;
            }

            SheetChange?.Invoke(target.Worksheet, target);
        }

        internal void OnSheetSelectionChange(Range target)
        {
            if (!EnableEvents)
            {
                return;
            }

            SheetSelectionChange?.Invoke(target.Worksheet, target);
        }

        internal void OnSheetFollowHyperlink(Worksheet sheet, Hyperlink link)
        {
            if (!EnableEvents)
            {
                return;
            }

            SheetFollowHyperlink?.Invoke(sheet, link);
        }

        internal void OnAfterCalculate()
        {
            if (EnableEvents)
            {
                AfterCalculate?.Invoke();
            }
        }
    }

    public class Application : _Application, AppEvents_Event
    {
        public Application()
        {
        }
    }
}
