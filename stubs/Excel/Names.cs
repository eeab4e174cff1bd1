// Stands in for Excel's Names, Name, Hyperlinks and Hyperlink objects
// (Microsoft.Office.Interop.Excel) over ClosedXML's defined names and hyperlinks: workbook-level
// names, sheet-level names (shown as 'Sheet'!Name in the workbook's Names, as Excel does) and
// cell hyperlinks, all saved with the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A workbook's names (its own and every sheet's) or one sheet's names; 1-based.</summary>
    public class Names : IEnumerable
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _sheet;

        internal Names(Workbook workbook, Worksheet sheet)
        {
            _workbook = workbook;
            _sheet = sheet;
        }

        public int Count => List().Count;

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Name this[object Index] => Item(Index);

        /// <summary>Index is 1-based or a name; an unknown one throws, as Excel's does.</summary>
        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            var list = List();
            // RefersTo is never read, so a lookup by formula alone ends in the bad-index error,
            // whereas Excel returns the name that refers to that formula; IndexLocal is treated
            // just like Index.
            var key = Index ?? IndexLocal;
            if (key is string name)
            {
                return Find(name) ?? throw new COMException("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))");
            }

            var i = Convert.ToInt32(key);
            if (i < 1 || i > list.Count)
            {
                throw new COMException("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))");
            }

            return list[i - 1];
        }

        /// <summary>Adds (or redefines) a name; "Sheet!Name" or a sheet's Names make a sheet-level name.</summary>
        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null,
            object RefersToR1C1Local = null)
        {
            // MacroType, ShortcutKey, Category and both R1C1 arguments are ignored, so a name
            // given only through RefersToR1C1 gets no formula from it, whereas Excel reads that
            // R1C1 formula.
            var fullName = (Name ?? NameLocal).ToString();
            var sheet = _sheet;
            var bang = fullName.LastIndexOf('!');
            if (bang >= 0)
            {
                sheet = _workbook.FindSheet(fullName.Substring(0, bang).Trim('\'')) ?? throw new COMException("The name that you entered is not valid.");
                fullName = fullName.Substring(bang + 1);
            }

            var refersTo = RefersTo ?? RefersToLocal;
            var formula = refersTo is Range range ? range.get_Address(External: true).Replace("[" + _workbook.Name + "]", "") : (refersTo?.ToString() ?? "");
            formula = formula.TrimStart('=');
            var names = sheet == null ? _workbook.Xl.DefinedNames : sheet.Xl.DefinedNames;
            if (names.Contains(fullName))
            {
                names.Delete(fullName);
            }

            var added = names.Add(fullName, formula);
            if (Visible is bool visible)
            {
                added.Visible = visible;
            }

            return new NameOver(_workbook, sheet, added);
        }

        public IEnumerator GetEnumerator() => List().GetEnumerator();

        internal Name Find(string name)
        {
            var bang = name.LastIndexOf('!');
            if (bang >= 0)
            {
                var sheet = _workbook.FindSheet(name.Substring(0, bang).Trim('\''));
                var local = name.Substring(bang + 1);
                return sheet != null && sheet.Xl.DefinedNames.TryGetValue(local, out var scoped) ? new NameOver(_workbook, sheet, scoped) : null;
            }

            if (_sheet != null)
            {
                return _sheet.Xl.DefinedNames.TryGetValue(name, out var scoped) && !scoped.Name.StartsWith(CustomProperties.Prefix) ? new NameOver(_workbook, _sheet, scoped) : null;
            }

            return _workbook.Xl.DefinedNames.TryGetValue(name, out var global) ? new NameOver(_workbook, null, global) : null;
        }

        private List<Name> List()
        {
            // Workbook-level names come first, then each sheet's names in sheet order, so Item(i)
            // and enumeration number names differently from Excel, whose Names collection is in
            // alphabetical order.
            var list = new List<Name>();
            if (_sheet == null)
            {
                list.AddRange(_workbook.Xl.DefinedNames.Select(n => new NameOver(_workbook, null, n)));
                foreach (var sheet in _workbook.SheetList())
                {
                    list.AddRange(Local(sheet));
                }
            }
            else
            {
                list.AddRange(Local(_sheet));
            }

            return list;
        }

        private IEnumerable<Name> Local(Worksheet sheet) =>
            sheet.Xl.DefinedNames.Where(n => !n.Name.StartsWith(CustomProperties.Prefix)).Select(n => new NameOver(_workbook, sheet, n));
    }

    /// <summary>A defined name (an interface, as in Excel's interop, so it can have a Name property).</summary>
    public interface Name
    {
        string Name { get; set; }

        object Parent { get; }

        bool Visible { get; set; }

        object RefersTo { get; set; }

        string Value { get; set; }

        Range RefersToRange { get; }

        object RefersToR1C1 { get; }

        void Delete();
    }

    internal class NameOver : Name
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _sheet;
        private readonly IXLDefinedName _xl;

        internal NameOver(Workbook workbook, Worksheet sheet, IXLDefinedName xl)
        {
            _workbook = workbook;
            _sheet = sheet;
            _xl = xl;
        }

        /// <summary>"Name" for a workbook-level name, "Sheet!Name" (quoted when needed) for a sheet-level one.</summary>
        public string Name
        {
            get => _sheet == null ? _xl.Name : Quote(_sheet.Name) + "!" + _xl.Name;
            set
            {
                var refersTo = _xl.RefersTo;
                var names = _sheet == null ? _workbook.Xl.DefinedNames : _sheet.Xl.DefinedNames;
                names.Delete(_xl.Name);
                // The name is deleted and added again with only its formula, so Visible goes back
                // to its default, whereas a rename in Excel keeps the name's other settings.
                names.Add(value.Substring(value.LastIndexOf('!') + 1), refersTo);
            }
        }

        public object Parent => (object)_sheet ?? _workbook;

        public bool Visible
        {
            get => _xl.Visible;
            set => _xl.Visible = value;
        }

        /// <summary>The formula the name stands for, with "=": e.g. "=Index!$B$2" or "=#REF!".</summary>
        public object RefersTo
        {
            get => "=" + _xl.RefersTo;
            set => _xl.RefersTo = value.ToString().TrimStart('=');
        }

        /// <summary>The formula in R1C1 form: "=Sheet!R2C3" for a range, as RefersTo otherwise.</summary>
        public object RefersToR1C1
        {
            get
            {
                // A formula that is not a plain range comes back in A1 form here, whereas Excel
                // converts every formula to R1C1.
                if (!TryRange(out var range))
                {
                    return "=" + _xl.RefersTo;
                }

                var sheet = range.Worksheet.Name;
                var quoted = sheet.All(c => char.IsLetterOrDigit(c) || c == '_') ? sheet : "'" + sheet.Replace("'", "''") + "'";
                return "=" + quoted + "!" + range.get_Address(ReferenceStyle: XlReferenceStyle.xlR1C1);
            }
        }

        public string Value
        {
            get => "=" + _xl.RefersTo;
            set => _xl.RefersTo = value.TrimStart('=');
        }

        /// <summary>The range the name refers to; throws when it refers to no range, as Excel does.</summary>
        public Range RefersToRange => TryRange(out var range) ? range : throw new COMException("Exception from HRESULT: 0x800A03EC");

        public void Delete()
        {
            var names = _sheet == null ? _workbook.Xl.DefinedNames : _sheet.Xl.DefinedNames;
            names.Delete(_xl.Name);
        }

        internal bool TryRange(out Range range)
        {
            range = null;
            var refersTo = _xl.RefersTo ?? "";
            if (refersTo.Contains("#REF!"))
            {
                return false;
            }

            try
            {
                var target = refersTo.Contains("!") ? _workbook.Application.ResolveReferenceIn(_workbook, refersTo)
                    : (_sheet ?? _workbook.ActiveWorksheet)?.get_Range(refersTo);
                range = target;
                return target != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Quote(string sheet) =>
            sheet.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.') && !char.IsDigit(sheet[0]) ? sheet : "'" + sheet.Replace("'", "''") + "'";
    }

    /// <summary>The hyperlinks of a sheet or of a range, 1-based.</summary>
    public class Hyperlinks : IEnumerable
    {
        private readonly Worksheet _sheet;
        private readonly Range _range;

        internal Hyperlinks(Worksheet sheet, Range range)
        {
            _sheet = sheet;
            _range = range;
        }

        public int Count => List().Count;

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Hyperlink this[object Index] => Item(Index);

        public Hyperlink Item(object Index)
        {
            var list = List();
            var i = Convert.ToInt32(Index);
            if (i < 1 || i > list.Count)
            {
                throw new COMException("Invalid index.");
            }

            return list[i - 1];
        }

        /// <summary>Adds a link on Anchor's cells: Address (a file or URL, "" for this workbook) and SubAddress (a place: "Sheet!A1" or a name).</summary>
        public Hyperlink Add(object Anchor, string Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            var anchor = Anchor as Range ?? throw new COMException("Anchor must be a Range.");
            Hyperlink first = null;
            foreach (Range cell in anchor.Cells)
            {
                var xlCell = cell.Cell(cell.R1, cell.C1);
                var link = new XLHyperlink("#");
                if (!string.IsNullOrEmpty(Address))
                {
                    link = new XLHyperlink(new Uri(Address, UriKind.RelativeOrAbsolute));
                }

                if (SubAddress is string sub && sub.Length > 0)
                {
                    if (string.IsNullOrEmpty(Address))
                    {
                        link = new XLHyperlink(sub);
                    }
                    else
                    {
                        link.InternalAddress = sub;
                    }
                }

                if (ScreenTip is string tip)
                {
                    link.Tooltip = tip;
                }

                xlCell.SetHyperlink(link);
                if (TextToDisplay is string text)
                {
                    Range.SetCell(xlCell, text);
                }
                else if (xlCell.IsEmpty())
                {
                    Range.SetCell(xlCell, string.IsNullOrEmpty(Address) ? SubAddress as string : Address);
                }

                first = first ?? new Hyperlink(_sheet, xlCell.GetHyperlink());
            }

            return first;
        }

        public IEnumerator GetEnumerator() => List().GetEnumerator();

        private List<Hyperlink> List()
        {
            return _sheet.Xl.Hyperlinks
                .Where(h => _range == null || _range.Contains(h.Cell.Address.RowNumber, h.Cell.Address.ColumnNumber))
                .OrderBy(h => h.Cell.Address.RowNumber).ThenBy(h => h.Cell.Address.ColumnNumber)
                .Select(h => new Hyperlink(_sheet, h)).ToList();
        }
    }

    public class Hyperlink
    {
        private readonly Worksheet _sheet;
        private readonly XLHyperlink _xl;

        internal Hyperlink(Worksheet sheet, XLHyperlink xl)
        {
            _sheet = sheet;
            _xl = xl;
        }

        /// <summary>The file or URL linked to; "" for a place in this workbook.</summary>
        public string Address => _xl.IsExternal ? _xl.ExternalAddress.OriginalString : "";

        public string SubAddress
        {
            get => _xl.InternalAddress ?? "";
            set => _xl.InternalAddress = value;
        }

        /// <summary>
        /// ScreenTip and Address are read-only here, though Excel's Hyperlink lets both be set.
        /// </summary>
        public string ScreenTip => _xl.Tooltip ?? "";

        public string TextToDisplay => _xl.Cell.GetFormattedString();

        /// <summary>
        /// Follows the link as a click does: a place (SubAddress) is activated and selected, in the
        /// workbook at Address when that is a file (opened if need be); web addresses are left to
        /// the host. Raises SheetFollowHyperlink on the application.
        /// </summary>
        public void Follow(object NewWindow = null, object AddHistory = null, object ExtraInfo = null, object Method = null, object HeaderInfo = null)
        {
            // NewWindow, AddHistory, ExtraInfo, Method and HeaderInfo are ignored.
            var app = _sheet.Application;
            var sub = SubAddress;
            var address = Address;
            Workbook target = _sheet.Workbook;
            if (!string.IsNullOrEmpty(address))
            {
                var uri = new Uri(address, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    var path = uri.IsAbsoluteUri ? uri.LocalPath : System.IO.Path.Combine(_sheet.Workbook.Path, address);
                    if (!System.IO.File.Exists(path))
                    {
                        throw new COMException("Cannot open the specified file.");
                    }

                    target = app.Workbooks.Open(path);
                }
                else
                {
                    target = null;
                }
            }

            if (target != null && sub.Length > 0)
            {
                var range = app.ResolveReferenceIn(target, sub) ?? throw new COMException("Reference is not valid.");
                range.Worksheet.Activate();
                range.Select();
            }

            app.OnSheetFollowHyperlink(_sheet, this);
        }
    }
}
