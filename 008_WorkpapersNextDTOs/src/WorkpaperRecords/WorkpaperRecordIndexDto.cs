/*
 * Index row view of a record. It adds notes, the rollover origin, approval and last updater
 * details, counts of notes, queries, checklist items and hyperlinks, and document file details to
 * the light record.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class WorkpaperRecordIndexDto : WorkpaperRecordLightDto
    {
        public string Notes { get; set; }
        /// <summary>
        /// Optional reference to original record that has rollover set to true.
        /// </summary>
        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid? RollOverOriginalWorkpaperRecordId { get; set; }
        public string IndexRowId { get; set; }
        public UserUltraLightDto ApprovedBy { get; set; }
        public decimal? ApprovedAccountAmount { get; set; }
        public decimal? ApprovedReconciliationAmount { get; set; }
        /// <summary>
        /// Record last updated by user
        /// </summary>
        public UserUltraLightDto LastUpdatedBy { get; set; }

        /// <summary>
        /// These three counts use MatterCountDto, while HyperlinkCount is a plain int.
        /// </summary>
        public MatterCountDto InternalNotesCount { get; set; }
        public MatterCountDto ClientQueriesCount { get; set; }
        public MatterCountDto ChecklistItemsCount { get; set; }
        public int HyperlinkCount { get; set; }
        public string DocumentFileExtension { get; set; }
        public HyperlinkFileType? HyperlinkFileType { get; set; }
        public bool HasExternalHyperlink { get; set; }
    }
}
