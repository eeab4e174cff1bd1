// Stands in for Excel's Workbooks, Workbook (_Workbook) and Sheets objects
// (Microsoft.Office.Interop.Excel), backed by ClosedXML: a workbook is an XLWorkbook opened from
// and saved to .xlsx; its worksheets, names and custom document properties are ClosedXML's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        private readonly Application _app;
        private int _newCount;

        internal Workbooks(Application app)
        {
            _app = app;
        }

        public int Count => _app.OpenWorkbooks.Count;

        /// <summary>Index is 1-based or a workbook name.</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Workbook this[object Index] => Item(Index);

        public Workbook Item(object Index)
        {
            if (Index is string name)
            {
                return _app.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)
                                                              || string.Equals(Path.GetFileNameWithoutExtension(w.Name), name, StringComparison.OrdinalIgnoreCase))
                       ?? throw new COMException("Subscript out of range");
            }

            var i = Convert.ToInt32(Index);
            if (i < 1 || i > Count)
            {
                throw new COMException("Subscript out of range");
            }

            return _app.OpenWorkbooks[i - 1];
        }

        /// <summary>Opens an .xlsx file (or activates it when already open); raises WorkbookOpen then WorkbookActivate and WindowActivate.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var fullName = System.IO.Path.GetFullPath(Filename);
            var open = _app.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.FullName, fullName, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                open.Activate();
                return open;
            }

            if (!File.Exists(fullName))
            {
                throw new COMException("Sorry, we couldn't find " + Filename + ". Is it possible it was moved, renamed or deleted?");
            }

            var workbook = new Workbook(_app, new XLWorkbook(fullName), fullName);
            // Only ReadOnly is read here; Password, Format and the other options are ignored,
            // whereas Excel uses them, and any file is loaded as an .xlsx workbook through
            // ClosedXML.
            workbook.ReadOnly = ReadOnly is bool readOnly && readOnly;
            _app.AddOpened(workbook, false);
            return workbook;
        }

        /// <summary>Creates a new workbook with one sheet.</summary>
        public Workbook Add()
        {
            _newCount++;
            var xl = new XLWorkbook();
            // A new workbook here always holds just Sheet1, whereas Excel gives it as many sheets
            // as its SheetsInNewWorkbook setting.
            xl.Worksheets.Add("Sheet1");

            var workbook = new Workbook(_app, xl, null) { NewName = "Book" + _newCount };
            _app.AddOpened(workbook, true);
            return workbook;
        }

        public IEnumerator GetEnumerator() => _app.OpenWorkbooks.ToList().GetEnumerator();
    }

    public class _Workbook
    {
        private readonly Dictionary<IXLWorksheet, Worksheet> _sheets = new Dictionary<IXLWorksheet, Worksheet>();
        private Worksheet _activeSheet;
        private string _fullName;

        internal _Workbook(Application app, XLWorkbook xl, string fullName)
        {
            Application = app;
            Xl = xl;
            _fullName = fullName;
            Windows = new Windows((Workbook)this);
            var active = xl.Worksheets.FirstOrDefault(w => w.TabActive && w.Visibility == XLWorksheetVisibility.Visible)
                         ?? xl.Worksheets.FirstOrDefault(w => w.Visibility == XLWorksheetVisibility.Visible)
                         ?? xl.Worksheets.FirstOrDefault();
            _activeSheet = active == null ? null : Wrap(active);
        }

        internal XLWorkbook Xl { get; }

        internal string NewName { get; set; }

        internal bool ReadOnly { get; set; }

        public Application Application { get; }

        public object Parent => Application;

        public string FullName => _fullName ?? NewName;

        public string Name => _fullName != null ? System.IO.Path.GetFileName(_fullName) : NewName;

        public string Path => _fullName != null ? System.IO.Path.GetDirectoryName(_fullName) : "";

        public bool Saved { get; set; } = true;

        public bool ProtectStructure => Xl.IsProtected;

        public Sheets Worksheets => new Sheets((Workbook)this);

        /// <summary>
        /// Sheets gives the same worksheet-only collection as Worksheets, whereas Excel's Sheets
        /// also holds chart sheets.
        /// </summary>
        public Sheets Sheets => new Sheets((Workbook)this);

        public Names Names => new Names((Workbook)this, null);

        public Windows Windows { get; }

        public object ActiveSheet => ActiveWorksheet;

        /// <summary>The workbook's custom document properties (Microsoft.Office.Core.DocumentProperties), saved in the file.</summary>
        public object CustomDocumentProperties => new DocumentPropertiesOver(this);

        internal Worksheet ActiveWorksheet
        {
            get
            {
                if (_activeSheet != null && !_sheets.ContainsValue(_activeSheet))
                {
                    _activeSheet = null;
                }

                return _activeSheet ?? (_activeSheet = SheetList().FirstOrDefault(s => s.Xl.Visibility == XLWorksheetVisibility.Visible));
            }
        }

        public void Activate()
        {
            Application.SetActiveWorkbook((Workbook)this);
        }

        public void Save()
        {
            if (_fullName == null)
            {
                SaveAs(System.IO.Path.Combine(Environment.CurrentDirectory, NewName + ".xlsx"));
                return;
            }

            if (ReadOnly)
            {
                throw new COMException("'" + Name + "' is read-only. To save a copy, click OK, then give the workbook a new name in the Save As dialog box.");
            }

            foreach (var sheet in SheetList())
            {
                sheet.Xl.TabActive = sheet == _activeSheet;
            }

            Xl.Save();
            Saved = true;
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, object AccessMode = null, object ConflictResolution = null,
            object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            var path = System.IO.Path.GetFullPath(Filename as string ?? FullName);

            foreach (var sheet in SheetList())
            {
                sheet.Xl.TabActive = sheet == _activeSheet;
            }

            // FileFormat, Password and the other options are not read, so the file is always
            // written as .xlsx by ClosedXML whatever the extension, whereas Excel writes the
            // format FileFormat names.
            Xl.SaveAs(path);
            _fullName = path;
            ReadOnly = false;
            Saved = true;
        }

        /// <summary>Closes the workbook after raising WorkbookBeforeClose (which may cancel); saves first when SaveChanges is true.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (!Application.OpenWorkbooks.Contains((Workbook)this))
            {
                return;
            }

            if (Application.OnWorkbookBeforeClose((Workbook)this))
            {
                return;
            }

            // With SaveChanges omitted, the workbook closes here without saving and without
            // asking, whereas Excel asks the user when there are unsaved changes and alerts are
            // on.
            if (SaveChanges is bool save && save)
            {
                if (Filename is string path)
                {
                    SaveAs(path);
                }
                else
                {
                    Save();
                }
            }

            Application.RemoveClosed((Workbook)this);
            Xl.Dispose();
        }

        /// <summary>
        /// Structure and Windows are not read here, whereas Excel uses them to choose what to
        /// protect.
        /// </summary>
        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            var password = Password as string;
            if (string.IsNullOrEmpty(password))
            {
                Xl.Protect();
            }
            else
            {
                Xl.Protect(password);
            }
        }

        public void Unprotect(object Password = null)
        {
            if (!Xl.IsProtected)
            {
                return;
            }

            var password = Password as string;
            if (string.IsNullOrEmpty(password))
            {
                Xl.Unprotect();
            }
            else
            {
                Xl.Unprotect(password);
            }
        }

        internal void Recalculate()
        {
            try
            {
                Xl.RecalculateAllFormulas();
            }
            catch (Exception)
            {
                // A formula ClosedXML cannot evaluate keeps its cached value, as an uncalculable
                // add-in function does in Excel.
            }
        }

        internal Worksheet Wrap(IXLWorksheet sheet)
        {
            if (!_sheets.TryGetValue(sheet, out var wrapper))
            {
                wrapper = new Worksheet((Workbook)this, sheet);
                _sheets.Add(sheet, wrapper);
            }

            return wrapper;
        }

        internal List<Worksheet> SheetList()
        {
            foreach (var gone in _sheets.Keys.Where(k => !Xl.Worksheets.Contains(k)).ToList())
            {
                _sheets.Remove(gone);
            }

            return Xl.Worksheets.OrderBy(w => w.Position).Select(Wrap).ToList();
        }

        internal Worksheet FindSheet(string name)
        {
            return SheetList().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void SetActiveSheet(Worksheet sheet)
        {
            var previous = ActiveWorksheet;
            if (Application.ActiveWorkbook != this)
            {
                _activeSheet = sheet;
                Activate();
                if (previous != sheet)
                {
                    Application.OnSheetActivate(sheet);
                }

                return;
            }

            if (previous == sheet)
            {
                return;
            }

            _activeSheet = sheet;
            Application.OnSheetActivate(sheet);
        }

        /// <summary>Finds a name as Excel resolves it: a sheet-level name of the given sheet first, then a workbook-level one.</summary>
        internal Name FindName(string name, Worksheet sheet)
        {
            return sheet?.FindLocalName(name) ?? Names.Find(name);
        }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application app, XLWorkbook xl, string fullName) : base(app, xl, fullName)
        {
        }
    }

    /// <summary>The worksheets of a workbook, 1-based like Excel's Sheets collection.</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _workbook.SheetList().Count;

        /// <summary>Index is 1-based or a sheet name.</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public dynamic this[object Index] => Item(Index);

        public object Item(object Index)
        {
            var sheets = _workbook.SheetList();
            if (Index is string name)
            {
                return sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                       ?? throw new COMException("Subscript out of range");
            }

            var i = Convert.ToInt32(Index);
            if (i < 1 || i > sheets.Count)
            {
                throw new COMException("Subscript out of range");
            }

            return sheets[i - 1];
        }

        /// <summary>Adds Count new worksheets before Before or after After (before the active sheet when neither is given); the new sheet becomes active.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Type is not read, so only worksheets are added, whereas Excel can add other sheet
            // types through it.
            var sheets = _workbook.SheetList();
            int position;
            if (Before is Worksheet before)
            {
                position = before.Xl.Position;
            }
            else if (After is Worksheet after)
            {
                position = after.Xl.Position + 1;
            }
            else
            {
                position = _workbook.ActiveWorksheet?.Xl.Position ?? 1;
            }

            var count = Count == null ? 1 : Convert.ToInt32(Count);
            Worksheet added = null;
            for (var i = 0; i < count; i++)
            {
                var n = sheets.Count + 1;
                while (_workbook.FindSheet("Sheet" + n) != null)
                {
                    n++;
                }

                added = _workbook.Wrap(_workbook.Xl.Worksheets.Add("Sheet" + n, position));
                sheets = _workbook.SheetList();
            }

            added?.Activate();
            return added;
        }

        public IEnumerator GetEnumerator() => _workbook.SheetList().GetEnumerator();
    }
}
