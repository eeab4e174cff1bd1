/*
 * Starts the add-in in a fresh Excel application the way the host does, opens a workpaper built
 * here with ClosedXML, and checks the add-in's first-load work. Control goes through OnConnection,
 * OnStartupComplete and Workbooks.Open, then the message loop is pumped until the workbook's names
 * are cached. The asserted config values trace back to cells on the properties sheet that the
 * workbook's defined names point at. The finally block quits Excel, restores the previous context
 * and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using ClosedXML.Excel;
using Workpapers.Next;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Addin
{
    /// <summary>
    /// Sits in the Addin collection with the other tests that drive the module, since its asserts
    /// read AppState's statics.
    /// </summary>
    [Collection("Addin")]
    public class AddinStartTests
    {
        /// <summary>
        /// The module is created and started as Add-in Express would, a workpaper opens, and its
        /// first-load steps run: the config comes from the properties sheet and the workbook's
        /// names are cached.
        /// </summary>
        [Fact]
        public void Start_then_open_workpaper_loads_its_config_and_names()
        {
            var path = Path.Combine(Path.GetTempPath(), "AddinStart-" + Guid.NewGuid().ToString("N") + ".xlsx");
            CreateWorkpaper(path);

            var previous = SynchronizationContext.Current;
            // The module's posted continuations need a Windows Forms context on this thread; the
            // previous one is put back in the finally block.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var excel = new Excel.Application();
            var errors = new List<Exception>();
            try
            {
                var module = new AddinModule();
                // Errors the module reports through OnError are collected rather than thrown, so
                // the test can assert the list stays empty.
                module.OnError += e => errors.Add(e.ADXError);
                module.OnConnection(excel);
                module.OnStartupComplete();

                var workbook = excel.Workbooks.Open(path);
                // The first-load steps finish in posted callbacks, so the loop is pumped (for up
                // to 30 seconds) until the name cache has an entry keyed by the workbook's name;
                // the asserts run either way.
                CountingContext.Pump(() => AppState.NamedRanges.ContainsKey(workbook.Name), 30);

                Assert.Empty(errors);
                Assert.Equal(workbook.Name, AppState.WorkbookConfig.WorkbookName);
                Assert.Equal(Mode.Index, AppState.WorkbookConfig.ApplicationType.Mode);
                // 7 is the value written to B2 on the properties sheet, the cell named
                // BF_ProductNumber.
                Assert.Equal(7, AppState.WorkbookConfig.ProductNumber);
                Assert.Contains("Cl_Name", AppState.NamedRanges[workbook.Name].Keys);
            }
            finally
            {
                excel.Quit();
                SynchronizationContext.SetSynchronizationContext(previous);
                File.Delete(path);
            }
        }

        private static void CreateWorkpaper(string path)
        {
            using (var book = new XLWorkbook())
            {
                var home = book.AddWorksheet("Home");
                home.Cell("B2").Value = "Test Client";
                home.Cell("B3").Value = new DateTime(2026, 6, 30);
                book.DefinedNames.Add("Cl_Name", home.Range("B2"));
                book.DefinedNames.Add("PeriodEndDate", home.Range("B3"));

                var index = book.AddWorksheet("Index");
                index.Cell("A1").Value = "Links";
                index.Cell("B1").Value = "Title";
                index.Cell("C1").Value = "Mode";
                index.Cell("D1").Value = "WPType";
                index.Cell("C2").Value = "AddA";

                var properties = book.AddWorksheet("DALDENO_Properties");
                properties.Cell("B1").Value = "BF_Document";
                properties.Cell("B2").Value = 7;
                properties.Cell("B3").Value = "2.2";
                book.DefinedNames.Add("BF_DocumentType", properties.Range("B1"));
                book.DefinedNames.Add("BF_ProductNumber", properties.Range("B2"));
                book.DefinedNames.Add("BF_StarterVersion", properties.Range("B3"));

                book.SaveAs(path);
            }
        }
    }
}
