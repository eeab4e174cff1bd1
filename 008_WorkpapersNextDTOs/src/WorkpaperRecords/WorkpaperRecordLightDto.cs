/*
 * Light record view. It adds placement (section, source account and worksheet), the mode and
 * template, flags, sort order, rollover state, risk, reconciliation amounts and option, status,
 * completion and approval, and the external value with its reconciliation status.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.CustomStatus;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    /// <summary>
    /// Workpaper record.
    /// </summary>
    public class WorkpaperRecordLightDto : WorkpaperRecordUltraLightDto
    {
        public Guid? BinderSectionId { get; set; }
        public Guid? SourceAccountId { get; set; }

        public WorkpaperRecordMode WorkpaperRecordMode { get; set; } 
        public Guid? WorkpaperRecordTemplateId { get; set; }

        /// <summary>
        /// Optional flag.
        /// </summary>
        public bool? Flag { get; set; }
        public bool? Linking { get; set; }
        public int SortOrder { get; set; } 
        /// <summary>
        /// RollOver and IsRolledOver are separate flags. The create model derives its IsRolledOver
        /// from whether rollover details were sent.
        /// </summary>
        public bool RollOver { get; set; }
        public bool IsRolledOver { get; set; }
        public RiskPriority RiskPriority { get; set; }
        public decimal? Tolerance { get; set; }
        public decimal? ReconciliationAmount { get; set; }
        public ReconciliationOption? ReconciliationOption { get; set; }

        public RecordStatusDto Status { get; set; }

        public Guid? WorksheetId { get; set; }
        public Guid? ReconciliationFieldId { get; set; }

        public bool Completed { get; set; }
        public bool Approved { get; set; }


        public ExternalValueDto ExternalValue { get; set; }
        public ReconciliationStatus? ExternalReconciliationStatus { get; set; }

        public string SubsequentChangeErrorMessage { get; set; }
    }
}
