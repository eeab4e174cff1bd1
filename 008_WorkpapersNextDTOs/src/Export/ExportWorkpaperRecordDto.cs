/*
 * Represents one workpaper record in an export with its documents, hyperlinks, worksheet, source
 * account balance, checklist items, notes and queries, and audit history. Derived flags decide the
 * record's displayed type and whether it gets a page in the PDF.
 */
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportWorkpaperRecordDto
    {
        public Guid Id { get; set; }
        
        public List<HyperlinkDto> Hyperlinks { get; set; }
        public bool HasHyperlinks => !Hyperlinks.IsEmpty();
        
        public List<ExportDocumentDto> Documents { get; set; } = new List<ExportDocumentDto>();
        public bool HasDocuments => !Documents.IsEmpty();
        public string StatusName { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public bool HasNotes => !string.IsNullOrWhiteSpace(Notes);
        public string LastUpdatedBy { get; set; }
        
        public Guid? WorksheetId { get; set; }
        public ExportWorksheetDto Worksheet { get; set; }
        /// <summary>
        /// Based on the id only, so a record with WorksheetId set but Worksheet null still counts
        /// as having a worksheet.
        /// </summary>
        public bool HasWorksheet => WorksheetId.HasValue;
        
        public List<Guid> AttachmentIds { get; set; } = new List<Guid>();
        
        // Source Accounts
        public Guid? SourceAccountId { get; set; }
        public bool HasSourceAccount => SourceAccountId.HasValue;
        public IndexAccountsViewRow AccountRow { get; set; }
        public decimal? Balance { get; set; }
        public bool HasBalance => Balance.HasValue;
        
        // Checklist
        public List<ExportMatterDto> ChecklistItems { get; set; } = new List<ExportMatterDto>();
        public bool HasChecklistItems => ChecklistItems.Any();
        
        // Client Queries and Internal Notes and Review Points
        public List<ExportMatterDto> NotesAndQueries { get; set; } = new List<ExportMatterDto>();
        public bool HasNotesAndQueries => NotesAndQueries.Any();
        /// <summary>
        /// These three read the same NotesAndQueries list and differ only in the kind of matter
        /// they look for.
        /// </summary>
        public bool HasInternalNotes => NotesAndQueries.NotNullAny(m => m.IsInternalNote);
        public bool HasClientQueries => NotesAndQueries.NotNullAny(m => m.IsClientQuery);
        public bool HasReviewPoints => NotesAndQueries.NotNullAny(m => m.IsReviewPoint);
        public string Type
        {
            get
            {
                // Checked in order: a worksheet takes precedence over documents, and a record with
                // neither is a comment.
                if (HasWorksheet) return "Record Template";
                if (HasDocuments) return "Document";
                return "Comment";
            }
        }
        
        public List<ExportAuditHistoryDto> AuditHistories { get; set; } = new List<ExportAuditHistoryDto>();
        public bool HasAuditLogs => !AuditHistories.IsEmpty();

        public bool ShouldIncludeInPdf
        {
            // Documents and audit logs alone don't qualify a record, so a record with only
            // documents returns false.
            get => HasWorksheet || HasHyperlinks || HasNotesAndQueries || HasNotes || HasChecklistItems;
        }
    }
}
