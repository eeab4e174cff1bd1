using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Worksheets;
using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.Workpapers.SourceData;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    /// <summary>
    /// Workpaper record.
    /// </summary>
    public class WorkpaperRecordDto : WorkpaperRecordLightDto
    {
        public BinderSectionDto BinderSection { get; set; }

        public SourceAccountDto SourceAccount { get; set; }

        public WorksheetDto Worksheet { get; set; }

        /// <summary>
        /// Hyperlinks.
        /// </summary>
        public List<HyperlinkDto> Hyperlinks { get; set; }

        /// <summary>
        /// Optional reconciliation field key value pair.
        /// </summary>
        public KeyValueDto ReconciliationField { get; set; }

        /// <summary>
        /// Record notes.
        /// <example>Some notes</example>
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Optional reference to original record that has rollover set to true.
        /// </summary>
        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid? RollOverOriginalWorkpaperRecordId { get; set; }
        public UserUltraLightDto ApprovedBy { get; set; }
        public decimal? ApprovedAccountAmount { get; set; }
        public decimal? ApprovedReconciliationAmount { get; set; }
        /// <summary>
        /// Record last updated by user
        /// </summary>
        public UserUltraLightDto LastUpdatedBy { get; set; }
    }
}
