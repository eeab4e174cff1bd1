/*
 * Reads status-log entries kept on a worksheet, either a given one or the workbook's
 * "HNSW_StatusLog" sheet, and returns the entries for a single workpaper record.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Office.Interop.Excel;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

using Workpapers.Next.Common;
using Workpapers.Next.Repositories;

namespace Workpapers.Next.Model
{
    public class StatusLogRepository : ExcelRepositoryBase<StatusLog>
    {
        public StatusLogRepository(Worksheet sheet) : base(sheet, "WorkpaperType") { }
        public StatusLogRepository(Workbook workbook) : base(workbook, "HNSW_StatusLog", "WorkpaperType") { }

        /// <summary>
        /// Keys on Links and Ref joined by an underscore (Links "A", Ref "7" matches "A_7"), oldest
        /// entry first, and materialises the list.
        /// </summary>
        public IEnumerable<StatusLog> GetLogs(WorkpaperRecord record) => ReadAll().Where(l => l.UniqueRef == $"{record.Links}_{record.Ref}").OrderBy(l => l.UpdatedTime).ToList();

    }
}
