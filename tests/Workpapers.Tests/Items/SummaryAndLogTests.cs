using System;
using System.IO;
using System.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Repositories;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Tests.Items
{
    /// <summary>
    /// What Go_StatusLog and Go_RefreshSummary run after their licence checks. Workbook only: no
    /// server.
    /// </summary>
    [Collection("Items")]
    public class SummaryAndLogTests : IDisposable
    {
        private readonly string _path = ItemsFixture.CreateWorkpaper(Guid.NewGuid());
        private readonly Excel.Application _excel = new Excel.Application();
        private readonly Excel.Workbook _workbook;
        private readonly Excel.Worksheet _index;
        private readonly string _revenueId;

        public SummaryAndLogTests()
        {
            _workbook = _excel.Workbooks.Open(_path);
            // As the add-in does when the workbook is activated.
            AppState.WorkbookConfig = AppState.GetWorkbookConfig(_workbook);
            _index = (Excel.Worksheet)_workbook.Worksheets["Index"];
            _revenueId = ((Excel.Worksheet)_workbook.Worksheets["Revenue"]).GetSheetId();
            // SortId, Ref, Title, Links, Mode, WPType, Template
            SetRow(_index, 2, 10, _revenueId, "Revenue", "B", "Index", "Worksheet", "T12");
            SetRow(_index, 3, 20, "ext", "Bank link", "C", "Index", "Link", "");
        }

        public void Dispose()
        {
            _excel.Quit();
            File.Delete(_path);
        }

        // Go_StatusLog on an Index row: that row's log entries, oldest first.
        [Fact]
        public void Status_log_of_an_index_row()
        {
            var log = (Excel.Worksheet)_workbook.Worksheets["HNSW_StatusLog"];
            SetRow(log, 2, "Worksheet", "B_" + _revenueId, "Ready", "Sam", new DateTime(2026, 7, 2).ToOADate(), "StatusUpdate", "");
            SetRow(log, 3, "Worksheet", "B_" + _revenueId, "", "Sam", new DateTime(2026, 7, 1).ToOADate(), "Created", "");
            SetRow(log, 4, "Link", "C_ext", "Done", "Sam", new DateTime(2026, 7, 3).ToOADate(), "StatusUpdate", "");

            var target = _index.Range["D2"];
            var logs = new StatusLogRepository(_workbook).GetLogs(new WorkpaperRecordRepository(_index).ReadFromRow(target.Row, true));

            Assert.Equal(new[] { "Created/linked to workpaper", "Updated status to Ready" }, logs.Select(l => l.Description));
        }

        // Go_RefreshSummary: the old rows go, and each named category of each worksheet workpaper
        // gives a row with its workpaper, sheet id, template, criteria and matching columns.
        [Fact]
        public void Refresh_summary()
        {
            new SummaryRepository(_workbook).RefreshSummary(false);

            var summary = (Excel.Worksheet)_workbook.Worksheets["HNSW_Summary"];
            var rows = Enumerable.Range(2, 3).Select(r => string.Join(",", Enumerable.Range(1, 6).Select(c => Convert.ToString(((Excel.Range)summary.Cells[r, c]).Value2)))).ToList();
            Assert.Equal(new[]
            {
                $"Sales,Revenue,{_revenueId},T12,Sales_T12,100",
                $"Fees,Revenue,{_revenueId},T12,Fees_T12,50",
                ",,,,,"
            }, rows);
        }

        private static void SetRow(Excel.Worksheet sheet, int row, params object[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                ((Excel.Range)sheet.Cells[row, i + 1]).Value2 = values[i];
            }
        }
    }
}
