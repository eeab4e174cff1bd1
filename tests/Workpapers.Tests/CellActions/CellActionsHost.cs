using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ClosedXML.Excel;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Tests.Addin;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.CellActions
{
    /// <summary>
    /// The add-in started in the stand-in Excel as the Excel host example starts it, with a
    /// workpaper of the test's own open; the user's follows, double-clicks, edits and selections
    /// are raised as the host raises them, each waited on until the add-in's handlers are done.
    /// </summary>
    internal sealed class CellActionsHost : IDisposable
    {
        private readonly SynchronizationContext _previous = SynchronizationContext.Current;
        private readonly CountingContext _context = new CountingContext();
        private readonly string _path = Path.Combine(Path.GetTempPath(), "CellActions-" + Guid.NewGuid().ToString("N") + ".xlsx");

        /// <summary>
        /// Writes a workpaper of the document type (Home, the properties sheet and the sheets the
        /// test builds), starts the add-in and opens the workpaper.
        /// </summary>
        public CellActionsHost(Action<XLWorkbook> build, string documentType = "BF_Document")
        {
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                home.Cell("B1").Value = "Test Client";
                home.Cell("B2").Value = new DateTime(2026, 6, 30);
                book.DefinedNames.Add("Cl_Name", home.Range("B1"));
                book.DefinedNames.Add("PeriodEndDate", home.Range("B2"));
                build(book);

                var properties = book.AddWorksheet("DALDENO_Properties");
                properties.Cell("B1").Value = documentType;
                properties.Cell("B2").Value = 12;
                properties.Cell("B3").Value = "1.0.0.0";
                book.DefinedNames.Add("BF_DocumentType", properties.Range("B1"));
                book.DefinedNames.Add("BF_ProductNumber", properties.Range("B2"));
                book.DefinedNames.Add("BF_StarterVersion", properties.Range("B3"));
                properties.Visibility = XLWorksheetVisibility.Hidden;
                book.SaveAs(_path);
            }

            SynchronizationContext.SetSynchronizationContext(_context);
            Excel = new Excel.Application();
            var module = new AddinModule();
            module.OnConnection(Excel);
            module.OnStartupComplete();
            Workbook = Excel.Workbooks.Open(_path);
            Settle();
        }

        public Excel.Application Excel { get; }

        public Excel.Workbook Workbook { get; }

        public Excel.Worksheet Sheet(string name) => (Excel.Worksheet)Workbook.Worksheets[name];

        public Excel.Range Range(string reference)
        {
            var bang = reference.IndexOf('!');
            return Sheet(reference.Substring(0, bang)).get_Range(reference.Substring(bang + 1));
        }

        public bool RowHidden(string sheet, int row) => Equals(Sheet(sheet).get_Range("A" + row).EntireRow.Hidden, true);

        public string ActiveSheet => ((Excel.Worksheet)Excel.ActiveSheet).Name;

        public Excel.Range Select(string reference)
        {
            var range = Range(reference);
            ((Excel.Worksheet)range.Worksheet).Activate();
            range.Select();
            Settle();
            return range;
        }

        /// <summary>Clicks the cell's hyperlink.</summary>
        public void Follow(string reference)
        {
            Select(reference).Hyperlinks[1].Follow();
            Settle();
        }

        public void DoubleClick(string reference)
        {
            Select(reference);
            Excel.DoubleClick();
            Settle();
        }

        /// <summary>Types the value into the cell.</summary>
        public void Edit(string reference, object value)
        {
            Select(reference).Value2 = value;
            Settle();
        }

        /// <summary>
        /// Gives the cell a hyperlink to the sheet-level name of the action, the name standing for
        /// the cell itself, as the workpaper templates do.
        /// </summary>
        public static void Link(IXLWorksheet sheet, string cell, string action, string text = null)
        {
            sheet.Cell(cell).Value = text ?? action;
            sheet.Cell(cell).SetHyperlink(new XLHyperlink(action));
            sheet.DefinedNames.Add(action, sheet.Range(cell));
        }

        /// <summary>
        /// Runs the message loop until the add-in's async handlers have finished and nothing they
        /// posted is left.
        /// </summary>
        public void Settle() => _context.Settle(30);

        public void Dispose()
        {
            Excel.Quit();
            SynchronizationContext.SetSynchronizationContext(_previous);
            File.Delete(_path);
        }
    }
}
