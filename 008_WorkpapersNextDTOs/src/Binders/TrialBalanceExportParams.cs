/*
 * Export options: four flags that match the four code fields of TrialBalanceExportData, plus an
 * optional reporting system id and a column id.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class TrialBalanceExportParams
    {
        public bool IncludeMappingCodes { get; set; }
        public bool IncludeMappingSubCodes { get; set; }
        public bool IncludeExportCodes { get; set; }
        public bool IncludeBenchmarkCodes { get; set; }
        public Guid? ExternalReportingSystemId { get; set; }
        public Guid ColumnId { get; set; }
    }
}
