// Stands in for Excel's Worksheet (_Worksheet) and its CustomProperties
// (Microsoft.Office.Interop.Excel), backed by a ClosedXML worksheet. Protection, visibility,
// names and hyperlinks are ClosedXML's and are saved with the file. ClosedXML keeps no worksheet
// custom properties, so each one is saved as a hidden sheet-level name "_WsProp_<name>" holding
// its value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class _Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;
        private bool _userInterfaceOnly;
        private Range _selection;
        private Range _activeCell;

        internal _Worksheet(Workbook workbook, IXLWorksheet xl)
        {
            Workbook = workbook;
            Xl = xl;
        }

        internal IXLWorksheet Xl { get; }

        internal Workbook Workbook { get; }

        internal Worksheet Self => (Worksheet)this;

        public Application Application => Workbook.Application;

        public object Parent => Workbook;

        public string Name
        {
            get => Xl.Name;
            set => Xl.Name = value;
        }

        /// <summary>ClosedXML does not read a sheet's code name, so it is the sheet's name.</summary>
        public string CodeName => Xl.Name;

        public int Index => Xl.Position;

        public XlSheetVisibility Visible
        {
            get
            {
                switch (Xl.Visibility)
                {
                    case XLWorksheetVisibility.Hidden: return XlSheetVisibility.xlSheetHidden;
                    case XLWorksheetVisibility.VeryHidden: return XlSheetVisibility.xlSheetVeryHidden;
                    default: return XlSheetVisibility.xlSheetVisible;
                }
            }
            set
            {
                if (value != XlSheetVisibility.xlSheetVisible
                    && Workbook.SheetList().Count(s => s != this && s.Xl.Visibility == XLWorksheetVisibility.Visible) == 0)
                {
                    throw new COMException("Unable to set the Visible property of the Worksheet class");
                }

                var wasActive = Workbook.ActiveWorksheet == this;
                Xl.Visibility = value == XlSheetVisibility.xlSheetHidden ? XLWorksheetVisibility.Hidden
                    : value == XlSheetVisibility.xlSheetVeryHidden ? XLWorksheetVisibility.VeryHidden
                    : XLWorksheetVisibility.Visible;

                // As Excel does, hiding the active sheet activates the next visible sheet (else
                // the one before).
                if (wasActive && value != XlSheetVisibility.xlSheetVisible)
                {
                    Workbook.SetActiveSheet(Workbook.SheetList().SkipWhile(s => s != this).FirstOrDefault(s => s.Xl.Visibility == XLWorksheetVisibility.Visible)
                                            ?? Workbook.SheetList().Last(s => s.Xl.Visibility == XLWorksheetVisibility.Visible));
                }
            }
        }

        public Range Cells => new Range(Self, 1, 1, MaxRows, MaxColumns, RangeKind.Cells);

        public Range Rows => new Range(Self, 1, 1, MaxRows, MaxColumns, RangeKind.Rows);

        public Range Columns => new Range(Self, 1, 1, MaxRows, MaxColumns, RangeKind.Columns);

        /// <summary>From the first to the last used cell (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                var used = Xl.RangeUsed(XLCellsUsedOptions.All);
                if (used == null)
                {
                    return new Range(Self, 1, 1, 1, 1);
                }

                var a = used.RangeAddress;
                return new Range(Self, a.FirstAddress.RowNumber, a.FirstAddress.ColumnNumber, a.LastAddress.RowNumber, a.LastAddress.ColumnNumber);
            }
        }

        /// <summary>Range["A1"], Range["A1:B2"], Range["A:A"], Range["4:4"], a name, or Range[cell1, cell2].</summary>
        public RangeIndexer Range => new RangeIndexer((a, b) => get_Range(a, b));

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return Cells.get_Range(Cell1, Cell2);
        }

        public Names Names => new Names(Workbook, Self);

        public Hyperlinks Hyperlinks => new Hyperlinks(Self, null);

        public CustomProperties CustomProperties => new CustomProperties(Self);

        public bool ProtectContents => Xl.IsProtected;

        public bool EnableCalculation { get; set; } = true;

        public XlEnableSelection EnableSelection
        {
            get
            {
                var allowed = Xl.Protection.AllowedElements;
                if (allowed.HasFlag(XLSheetProtectionElements.SelectLockedCells))
                {
                    return XlEnableSelection.xlNoRestrictions;
                }

                return allowed.HasFlag(XLSheetProtectionElements.SelectUnlockedCells) ? XlEnableSelection.xlUnlockedCells : XlEnableSelection.xlNoSelection;
            }
            set
            {
                var protection = Xl.Protection;
                protection.DisallowElement(XLSheetProtectionElements.SelectEverything);
                if (value == XlEnableSelection.xlNoRestrictions)
                {
                    protection.AllowElement(XLSheetProtectionElements.SelectEverything);
                }
                else if (value == XlEnableSelection.xlUnlockedCells)
                {
                    protection.AllowElement(XLSheetProtectionElements.SelectUnlockedCells);
                }
            }
        }

        internal Range ActiveCell => _activeCell ?? (_activeCell = new Range(Self, 1, 1, 1, 1));

        internal Range SelectionRange => _selection ?? ActiveCell;

        public void Activate()
        {
            if (Xl.Visibility != XLWorksheetVisibility.Visible)
            {
                throw new COMException("Activate method of Worksheet class failed");
            }

            Workbook.SetActiveSheet(Self);
        }

        public void Select(object Replace = null)
        {
            // Replace is ignored and the sheet is simply activated; in Excel, Replace set to false
            // adds the sheet to the sheets already selected instead of replacing that selection.
            Activate();
        }

        public void Calculate()
        {
            if (!EnableCalculation)
            {
                return;
            }

            try
            {
                Xl.RecalculateAllFormulas();
            }
            catch (Exception)
            {
                // A formula ClosedXML cannot evaluate keeps its cached value.
            }

            Application.OnAfterCalculate();
        }

        /// <summary>
        /// Protects the sheet. Contents defaults to true; UserInterfaceOnly lets code (not the user)
        /// change locked cells until the workbook is closed, as in Excel.
        /// </summary>
        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, object AllowFormattingColumns = null,
            object AllowFormattingRows = null, object AllowInsertingColumns = null, object AllowInsertingRows = null,
            object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            if (Contents is bool contents && !contents)
            {
                return;
            }

            var password = Password as string;
            if (Xl.IsProtected)
            {
                Unprotect(password);
            }

            var protection = string.IsNullOrEmpty(password) ? Xl.Protect() : Xl.Protect(password);
            _userInterfaceOnly = UserInterfaceOnly is bool uiOnly && uiOnly;
            Allow(protection, AllowFormattingCells, XLSheetProtectionElements.FormatCells);
            Allow(protection, AllowFormattingColumns, XLSheetProtectionElements.FormatColumns);
            Allow(protection, AllowFormattingRows, XLSheetProtectionElements.FormatRows);
            Allow(protection, AllowInsertingColumns, XLSheetProtectionElements.InsertColumns);
            Allow(protection, AllowInsertingRows, XLSheetProtectionElements.InsertRows);
            Allow(protection, AllowInsertingHyperlinks, XLSheetProtectionElements.InsertHyperlinks);
            Allow(protection, AllowDeletingColumns, XLSheetProtectionElements.DeleteColumns);
            Allow(protection, AllowDeletingRows, XLSheetProtectionElements.DeleteRows);
            Allow(protection, AllowSorting, XLSheetProtectionElements.Sort);
            Allow(protection, AllowFiltering, XLSheetProtectionElements.AutoFilter);
            Allow(protection, AllowUsingPivotTables, XLSheetProtectionElements.PivotTables);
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

            _userInterfaceOnly = false;
        }

        /// <summary>Deletes the sheet; the last visible sheet cannot be deleted.</summary>
        public void Delete()
        {
            if (Xl.Visibility == XLWorksheetVisibility.Visible
                && Workbook.SheetList().Count(s => s != this && s.Xl.Visibility == XLWorksheetVisibility.Visible) == 0)
            {
                throw new COMException("A workbook must contain at least one visible worksheet.");
            }

            var wasActive = Workbook.ActiveWorksheet == this;
            // The sheet is removed at once, with no prompt; Excel may ask the user to confirm the
            // deletion while Application.DisplayAlerts is true.
            Xl.Delete();
            if (wasActive)
            {
                var next = Workbook.SheetList().FirstOrDefault(s => s.Xl.Visibility == XLWorksheetVisibility.Visible);
                if (next != null)
                {
                    Workbook.SetActiveSheet(next);
                }
            }
        }

        /// <summary>
        /// Copies the sheet before Before or after After (either may be in another open workbook),
        /// or into a new workbook when neither is given. The copy becomes the active sheet.
        /// </summary>
        public void Copy(object Before = null, object After = null)
        {
            var anchor = Before as Worksheet ?? After as Worksheet;
            var target = anchor?.Workbook ?? Application.Workbooks.Add();
            var newBook = anchor == null;
            var name = Xl.Name;
            for (var n = 2; target.FindSheet(name) != null; n++)
            {
                name = Xl.Name + " (" + n + ")";
            }

            var copy = target == Workbook ? Xl.CopyTo(name) : Xl.CopyTo(target.Xl, name);
            if (newBook)
            {
                foreach (var other in target.Xl.Worksheets.Where(w => w != copy).ToList())
                {
                    other.Delete();
                }
            }
            else
            {
                copy.Position = Before is Worksheet ? anchor.Xl.Position : anchor.Xl.Position + 1;
            }

            copy.Visibility = XLWorksheetVisibility.Visible;
            target.Wrap(copy).Activate();
        }

        /// <summary>Whether code or the user may change the cell: locked cells of a protected sheet refuse, unless protected for the user interface only.</summary>
        internal void CheckWritable(IXLCell cell)
        {
            if (Xl.IsProtected && !_userInterfaceOnly && cell.Style.Protection.Locked)
            {
                throw new COMException("The cell or chart you're trying to change is on a protected sheet. To make a change, unprotect the sheet.");
            }
        }

        /// <summary>Whether an action the protection may allow (formatting, inserting or deleting rows...) can be done now.</summary>
        internal void CheckAllowed(XLSheetProtectionElements element, string action)
        {
            if (Xl.IsProtected && !_userInterfaceOnly && !Xl.Protection.AllowedElements.HasFlag(element))
            {
                throw new COMException("Unable to " + action + " on a protected sheet. To make a change, unprotect the sheet.");
            }
        }

        internal void SetSelection(Range selection, Range activeCell)
        {
            _selection = selection;
            _activeCell = activeCell;
        }

        internal Name FindLocalName(string name)
        {
            return Names.Find(name);
        }

        private static void Allow(IXLSheetProtection protection, object allow, XLSheetProtectionElements element)
        {
            if (allow is bool b && b)
            {
                protection.AllowElement(element);
            }
        }
    }

    /// <summary>A worksheet.</summary>
    public class Worksheet : _Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet xl) : base(workbook, xl)
        {
        }
    }

    /// <summary>A worksheet's custom properties, 1-based; saved in the file as hidden sheet-level names.</summary>
    public class CustomProperties : IEnumerable
    {
        internal const string Prefix = "_WsProp_";
        private readonly Worksheet _sheet;

        internal CustomProperties(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public int Count => List().Count;

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public CustomProperty this[object Index] => Item(Index);

        public CustomProperty Item(object Index)
        {
            var list = List();
            if (Index is string name)
            {
                return list.FirstOrDefault(p => p.Name == name) ?? throw new COMException("Invalid index.");
            }

            var i = Convert.ToInt32(Index);
            if (i < 1 || i > list.Count)
            {
                throw new COMException("Invalid index.");
            }

            return list[i - 1];
        }

        public CustomProperty Add(string Name, object Value)
        {
            var property = new CustomProperty(_sheet, Name);
            property.Value = Value;
            return property;
        }

        public IEnumerator GetEnumerator() => List().GetEnumerator();

        private List<CustomProperty> List()
        {
            return _sheet.Xl.DefinedNames.Where(n => n.Name.StartsWith(Prefix))
                .Select(n => new CustomProperty(_sheet, n.Name.Substring(Prefix.Length))).ToList();
        }
    }

    public class CustomProperty
    {
        private readonly Worksheet _sheet;

        internal CustomProperty(Worksheet sheet, string name)
        {
            _sheet = sheet;
            Name = name;
        }

        public string Name { get; }

        /// <summary>The value, kept as text (a number or date is written as its text).</summary>
        public object Value
        {
            get
            {
                var refersTo = _sheet.Xl.DefinedNames.TryGetValue(CustomProperties.Prefix + Name, out var name) ? name.RefersTo : null;
                if (refersTo == null)
                {
                    return null;
                }

                refersTo = refersTo.TrimStart('=');
                return refersTo.Length >= 2 && refersTo[0] == '"' ? refersTo.Substring(1, refersTo.Length - 2).Replace("\"\"", "\"") : refersTo;
            }
            set
            {
                var names = _sheet.Xl.DefinedNames;
                var key = CustomProperties.Prefix + Name;
                if (names.Contains(key))
                {
                    names.Delete(key);
                }

                var text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
                var added = names.Add(key, "\"" + text.Replace("\"", "\"\"") + "\"");
                added.Visible = false;
            }
        }

        public void Delete()
        {
            var key = CustomProperties.Prefix + Name;
            if (_sheet.Xl.DefinedNames.Contains(key))
            {
                _sheet.Xl.DefinedNames.Delete(key);
            }
        }
    }
}
