using Workpapers.Next.DTOs.Enums.Automation;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Workpapers.AutomationBots;
using System;

namespace Workpapers.Next.DTOs.Workpapers
{
    /// <summary>
    /// Base for proposals, which are either record templates or automation runs, and share only the
    /// Id.
    /// </summary>
    public class ProposedItemDto
    {
        public Guid Id { get; set; }
    }

    public class ProposedRecordTemplateLightDto : ProposedItemDto
    {
        /// <summary>
        /// A record proposal can come from a binder record template or a workpaper record template,
        /// so both ids are nullable.
        /// </summary>
        public Guid? BinderRecordTemplateId { get; set; }
        public Guid? WorkpaperRecordTemplateId { get; set; }
        public int SortOrder { get; set; }
        public Guid? SectionId { get; set; }
        public Guid? SourceAccountId { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public RecordProposalLevel Level { get; set; }
        public bool ProposeMultiple { get; set; }
        public bool RestrictOnePerBinder { get; set; }
    }

    public class ProposedRecordTemplateDto : ProposedRecordTemplateLightDto
    {
        public WorkpaperRecordTemplateUltraLightDto WorkpaperRecordTemplate { get; set; }
        public Guid? RollOverRecordId { get; set; }

        /// <summary>
        /// Gets or sets the identifier returned by IIndexSheetBuilder.CreateIndexRow (for the cases where a rule both adds a record to the binder and adds a row to the index)
        /// </summary>
        public string IndexRowId { get; set; }

        /// <summary>
        /// Gets or sets the workpaper record "id" (found inside the "datasets") to be used as an original record when rolling over the proposal.
        /// </summary>
        public Guid? RollOverOriginalWorkpaperRecordId { get; set; }

        /// <summary>
        /// Gets or sets the worksheet "id" (found in the "sheets" property of each "worksheet") to be used as an original worksheet record when rolling over the proposal.
        /// </summary>
        public string RollOverOriginalWorksheetId { get; set; }

        /// <summary>
        /// Set when applying the proposal's worksheet command cannot finish without the user.
        /// </summary>
        public bool WorksheetCommandRequiresUserInteraction { get; set; }
    }

    /// <summary>
    /// Unlike record proposals, an automation run always targets a source account, so its account
    /// id is not nullable.
    /// </summary>
    public class ProposedAutomationRunDto : ProposedItemDto
    {
        public Guid SourceAccountId { get; set; }
        
        public BotType BotType { get; set; }
        public string BotName { get; set; }
        /// <summary>
        /// Null when no reconciliation result is known.
        /// </summary>
        public bool? IsReconciled { get; set; }
    }

    /// <summary>
    /// One write model for both kinds of proposal: record fields apply to records, BotType and
    /// IsReconciled to automation runs, and unused ones stay null.
    /// </summary>
    public class ProposedItemModel
    {
        public Guid BinderId { get; set; }
        public Guid? BinderRecordTemplateId { get; set; }
        public Guid? WorkpaperRecordTemplateId { get; set; }
        public Guid? RollOverRecordId { get; set; }
        public Guid? BinderSectionId { get; set; }
        public Guid? SourceAccountId { get; set; }
        public BotType? BotType { get; set; }
        public bool? IsReconciled { get; set; }
        /// <summary>
        /// Null leaves the proposal neither accepted nor rejected.
        /// </summary>
        public bool? IsAccepted { get; set; }
        public int SortOrder { get; set; }
    }

    /// <summary>
    /// Creates a workpaper record from an existing proposal, referenced by ProposedItemId.
    /// </summary>
    public class ProposedWorkpaperRecordCreateModel
    {
        public Guid BinderId { get; set; }
        public Guid ProposedItemId { get; set; }
        public Guid? BinderRecordTemplateId { get; set; }
        public Guid? BinderSectionId { get; set; }
        public Guid? SourceAccountId { get; set; }
        public int SortOrder { get; set; }
        public string Title { get; set; }
        public Guid? RollOverRecordId { get; set; }
        /// <summary>
        /// RollOverRecordId is the record rolled over; RollOver decides whether rolling over
        /// happens at all.
        /// </summary>
        public bool RollOver { get; set; }
    }
}
