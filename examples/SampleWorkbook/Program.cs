// Writes two sample workpapers shaped as the add-in expects, for the Excel host example:
//
//   SampleWorkbook.exe folder
//
//   workpaper.xlsx  an Index-mode workpaper: the hidden properties sheet (DALDENO_Properties)
//                   and its BF_ names, Home (Cl_Name, Cl_Code, PeriodEndDate, Firm_Name), Index
//                   (its header row and one workpaper row) and a Bank sheet
//   older.xlsx      the same sheets, with the properties kept as custom document properties as
//                   older workpapers did; the add-in moves them to the properties sheet on open
//   template.xlsx   a one-sheet template (its Tm_Status cell named on the sheet), for Reset Template
using System;
using System.IO;
using ClosedXML.Excel;

namespace SampleWorkbook
{
    internal static class Program
    {
        private static readonly string[] IndexHeaders =
        {
            "SortId", "Ref", "Title", "Formatting", "AccountName", "Balance", "RelatedBalance", "Comparatives",
            "Reconcile", "Reconciled", "ReconcileTo", "Notes", "Links", "Mode"
        };

        private static int Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : ".";
            Directory.CreateDirectory(folder);

            using (var workpaper = CreateSheets())
            {
                var properties = workpaper.AddWorksheet("DALDENO_Properties");
                AddValue(properties, 1, "Workpaper Id", "BF_WorkpaperId", Guid.NewGuid().ToString());
                AddValue(properties, 2, "Product Number", "BF_ProductNumber", 12);
                AddValue(properties, 3, "Local Template Location", "BF_LocalTemplateLocation", "");
                AddValue(properties, 4, "Starter Version", "BF_StarterVersion", "1.0.0.0");
                AddValue(properties, 5, "Document Type", "BF_DocumentType", "BF_Document");
                properties.Visibility = XLWorksheetVisibility.Hidden;
                workpaper.SaveAs(Path.Combine(folder, "workpaper.xlsx"));
            }

            using (var older = CreateSheets())
            {
                older.CustomProperties.Add("BF_Document", "true");
                older.CustomProperties.Add("BF_Document_ID", "12");
                older.CustomProperties.Add("Starter_Version", "1.0.0.0");
                older.SaveAs(Path.Combine(folder, "older.xlsx"));
            }

            using (var template = new XLWorkbook())
            {
                var sheet = template.AddWorksheet("Template");
                sheet.Cell("A1").Value = "Status";
                sheet.Cell("B1").Value = "In Progress";
                sheet.DefinedNames.Add("Tm_Status", "Template!$B$1");
                template.SaveAs(Path.Combine(folder, "template.xlsx"));
            }

            Console.WriteLine("Wrote workpaper.xlsx, older.xlsx and template.xlsx to " + Path.GetFullPath(folder));
            return 0;
        }

        private static XLWorkbook CreateSheets()
        {
            var book = new XLWorkbook();

            var home = book.AddWorksheet("Home");
            AddValue(home, 1, "Client", "Cl_Name", "Sample Client Pty Ltd");
            AddValue(home, 2, "Client code", "Cl_Code", "SAMPLE01");
            AddValue(home, 3, "Period end", "PeriodEndDate", new DateTime(2026, 6, 30));
            AddValue(home, 4, "Firm", "Firm_Name", "");
            AddValue(home, 5, "Software username", "Cl_SoftwareUsername", "sample.user");
            AddValue(home, 6, "Software password", "Cl_SoftwarePassword", "sample.password");

            var index = book.AddWorksheet("Index");
            for (var i = 0; i < IndexHeaders.Length; i++)
            {
                index.Cell(1, i + 1).Value = IndexHeaders[i];
            }

            index.Cell(2, 1).Value = 10;
            index.Cell(2, 2).Value = "A1";
            index.Cell(2, 3).Value = "Bank";

            var bank = book.AddWorksheet("Bank");
            bank.Cell("A1").Value = "Cash at bank";
            bank.Cell("B1").Value = 1234.5;

            home.SetTabActive();
            return book;
        }

        private static void AddValue(IXLWorksheet sheet, int row, string label, string name, XLCellValue value)
        {
            sheet.Cell(row, 1).Value = label;
            sheet.Cell(row, 2).Value = value;
            sheet.Workbook.DefinedNames.Add(name, sheet.Name + "!$B$" + row);
        }
    }
}
