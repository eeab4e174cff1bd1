// Stands in for Excel's AddIns, AddIn, Windows, Window, Dialogs and Dialog objects
// (Microsoft.Office.Interop.Excel), and implements Microsoft.Office.Core.DocumentProperties over a
// ClosedXML workbook's custom properties. Add-ins are what the host registers with AddIns.Add;
// a dialog's Show takes the answer the host queued on the application (DialogAnswers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// AddIns keeps registration order for its 1-based index and returns the existing entry when
    /// the same file is added twice. Windows, Dialog and the property wrappers hold a reference
    /// back to their workbook or application rather than copies of its data.
    /// </summary>
    public class AddIns : IEnumerable
    {
        private readonly List<AddIn> _addIns = new List<AddIn>();

        internal AddIns()
        {
        }

        public int Count => _addIns.Count;

        /// <summary>Index is 1-based or an add-in's title or file name; an unknown one throws "Invalid index.".</summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public AddIn this[object Index] => get_Item(Index);

        public AddIn get_Item(object Index)
        {
            if (Index is string name)
            {
                return _addIns.FirstOrDefault(a => string.Equals(a.Title, name, StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))
                       ?? throw new COMException("Invalid index.");
            }

            var i = Convert.ToInt32(Index);
            if (i < 1 || i > _addIns.Count)
            {
                throw new COMException("Invalid index.");
            }

            return _addIns[i - 1];
        }

        /// <summary>Registers an add-in file (not installed); its title is the file name without extension unless given.</summary>
        public AddIn Add(string Filename, object CopyFile = null)
        {
            var existing = _addIns.FirstOrDefault(a => string.Equals(a.FullName, Filename, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                return existing;
            }

            var addIn = new AddIn(Filename);
            _addIns.Add(addIn);
            return addIn;
        }

        public IEnumerator GetEnumerator() => _addIns.ToList().GetEnumerator();
    }

    public class AddIn
    {
        internal AddIn(string fullName)
        {
            FullName = fullName;
            Title = Path.GetFileNameWithoutExtension(fullName);
        }

        public string FullName { get; }

        public string Name => Path.GetFileName(FullName);

        public string Title { get; set; }

        /// <summary>Whether the add-in is loaded.</summary>
        public bool Installed { get; set; }
    }

    public class Windows : IEnumerable
    {
        private readonly Window _window;

        internal Windows(Workbook workbook)
        {
            _window = new Window(workbook);
        }

        /// <summary>
        /// There is always exactly one window, where Excel can open several windows on a workbook;
        /// any index but 1 throws.
        /// </summary>
        public int Count => 1;

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Window this[object Index] => Convert.ToInt32(Index) == 1 ? _window : throw new COMException("Subscript out of range");

        public IEnumerator GetEnumerator() => new[] { _window }.GetEnumerator();
    }

    public class Window
    {
        private readonly Workbook _workbook;

        internal Window(Workbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>
        /// Visible and DisplayHeadings are only stored and change nothing shown.
        /// </summary>
        public bool Visible { get; set; } = true;

        public bool DisplayHeadings { get; set; } = true;
    }

    public class Dialogs
    {
        private readonly Application _app;

        internal Dialogs(Application app)
        {
            _app = app;
        }

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public Dialog this[XlBuiltInDialog Index] => new Dialog(_app, Index);
    }

    public class Dialog
    {
        private readonly Application _app;
        private readonly XlBuiltInDialog _kind;

        internal Dialog(Application app, XlBuiltInDialog kind)
        {
            _app = app;
            _kind = kind;
        }

        /// <summary>
        /// Shows the dialog: takes the host's next queued answer (none, false or null cancels).
        /// For xlDialogInsertHyperlink a string "address#place", "#place" or "address" becomes a
        /// hyperlink on the selection.
        /// </summary>
        public bool Show(object Arg1 = null, object Arg2 = null, object Arg3 = null, object Arg4 = null, object Arg5 = null, object Arg6 = null,
            object Arg7 = null, object Arg8 = null, object Arg9 = null, object Arg10 = null)
        {
            // Arg1 to Arg10 are ignored, so Excel's initial dialog values have no effect here.
            if (_app.DialogAnswers.Count == 0)
            {
                return false;
            }

            var answer = _app.DialogAnswers.Dequeue();
            if (answer == null || answer is bool b && !b)
            {
                return false;
            }

            if (_kind == XlBuiltInDialog.xlDialogInsertHyperlink && answer is string link)
            {
                var selection = (Range)_app.Selection ?? throw new COMException("There is no selection.");
                var hash = link.IndexOf('#');
                var address = hash < 0 ? link : link.Substring(0, hash);
                var sub = hash < 0 ? null : link.Substring(hash + 1);
                selection.Worksheet.Hyperlinks.Add(selection, address, sub);
            }

            return true;
        }
    }

    /// <summary>Workbook.CustomDocumentProperties: the workbook's custom properties as Office's DocumentProperties, 1-based.</summary>
    internal class DocumentPropertiesOver : DocumentProperties
    {
        private readonly _Workbook _workbook;

        internal DocumentPropertiesOver(_Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _workbook.Xl.CustomProperties.Count();

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public DocumentProperty this[object Index]
        {
            get
            {
                var list = _workbook.Xl.CustomProperties.ToList();
                if (Index is string name)
                {
                    var found = list.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                                ?? throw new ArgumentException("Value does not fall within the expected range.");
                    return new DocumentPropertyOver(_workbook, found.Name);
                }

                var i = Convert.ToInt32(Index);
                if (i < 1 || i > list.Count)
                {
                    throw new ArgumentException("Value does not fall within the expected range.");
                }

                return new DocumentPropertyOver(_workbook, list[i - 1].Name);
            }
        }
    }

    internal class DocumentPropertyOver : DocumentProperty
    {
        private readonly _Workbook _workbook;
        private readonly string _name;

        internal DocumentPropertyOver(_Workbook workbook, string name)
        {
            _workbook = workbook;
            _name = name;
        }

        private IXLCustomProperty Xl => _workbook.Xl.CustomProperty(_name);

        public string Name => _name;

        /// <summary>
        /// Only Name and Value are given, and Value is read-only, where Office's DocumentProperty
        /// can also be set or deleted.
        /// </summary>
        public object Value => Xl.Value;
    }
}
