using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Repositories;

namespace Workpapers.Next.Model
{
    public class ExcelTrialBalanceRepository : ExcelRepositoryBase<ExcelTrialBalanceRow>
    {
        /// <summary>
        /// Rows with an empty "AccountName" cell are skipped on read.
        /// </summary>
        public ExcelTrialBalanceRepository(Worksheet sheet) : base(sheet, "AccountName")
        {
        }

        /// <summary>
        /// Opens the "Trial Balance Import" sheet and does not create it when missing.
        /// </summary>
        public ExcelTrialBalanceRepository(Workbook workbook) : base(workbook, "Trial Balance Import", "AccountName")
        {
        }
    }
}
