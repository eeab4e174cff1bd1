/*
 * Binder column as returned to callers: its identity, data source, header, type and calculation,
 * date range, position and consolidation settings, plus import time. IsPercentage is derived from
 * the calculation type rather than stored.
 */
using System;
using Workpapers.Next.DTOs.Binders.Columns;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderColumnDto
    {
        public Guid Id { get; set; }

        public Guid BinderId { get; set; }

        public Guid? BinderColumnDataId { get; set; }

        public Guid? DatasetId { get; set; }

        public bool? IsGroupDataset { get; set; }

        public string Header { get; set; }
   
        public bool IsPrimary { get; set; }

        public ColumnType ColumnType { get; set; }

        public ColumnCalculationType? CalculationType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int SortOrder { get; set; }

        public bool SplitAdjustmentJournals { get; set; }

        public ConsolidationMode? ConsolidationMode { get; set; }

        public DateTime? ImportTime { get; set; }

        /// <summary>
        /// True only for PercentOfSales and PercentVariance; a null CalculationType equals neither,
        /// so it yields false.
        /// </summary>
        public bool IsPercentage => CalculationType == ColumnCalculationType.PercentOfSales || CalculationType == ColumnCalculationType.PercentVariance;
    }
}
