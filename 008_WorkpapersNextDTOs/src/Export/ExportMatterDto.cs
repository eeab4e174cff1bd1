/*
 * Describes one matter for export, such as a checklist item, internal note or client query, with
 * its messages, documents, hyperlinks and audit history. Matters nest through ParentId, Level and
 * Children. Display text comes from TypeDisplay and DisplayStatus, while the Has properties let
 * readers skip empty sections.
 */
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportMatterDto
    {
        public Guid Id { get; set; }

        public MatterType Type { get; set; }

        /// <summary>
        /// IsInternalNote and IsReviewPoint are set flags, while the other two derive from Type;
        /// the first true test wins, in the order written, and the result is null when none holds.
        /// </summary>
        public string TypeDisplay => IsInternalNote ? "Internal Note" : IsClientQuery ? "Client Query" : IsReviewPoint ? "Review Point" : IsChecklistItem ? "Checklist Item" : null;

        public string Title { get; set; }

        public string Description { get; set; }

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public bool? Checked { get; set; }

        public string Status { get; set; }

        public bool IsInternalNote { get; set; }

        public bool IsReviewPoint { get; set; }

        public bool IsClientQuery => Type == MatterType.ClientQuery;
        public bool IsChecklistItem => Type == MatterType.ChecklistItem;

        public int SortOrder { get; set; }

        public int Level { get; set; }

        public bool IsGroup { get; set; }

        public Guid? ParentId { get; set; }

        public List<ExportMatterDto> Children { get; set; } = new List<ExportMatterDto>();

        public bool Resolved { get; set; }

        public string ResolvedBy { get; set; }

        public string DisplayStatus
        {
            get
            {
                // Checked true gives Complete, false gives N/A and null gives Unresolved; client
                // queries return Status as stored, and any other Type throws, so read this only
                // for these three types.
                return Type switch
                {
                    MatterType.ChecklistItem => 
                        Checked.HasValue ? Checked.Value ? "Complete" : "N/A" : "Unresolved",
                    MatterType.InternalNote => Resolved ? "Resolved" : "Unresolved",
                    MatterType.ClientQuery => Status,
                    _ => throw new InvalidOperationException()
                };
            }
        }

        public string AssignedTo { get; set; }

        public Guid? WorkpaperRecordId { get; set; }

        public Guid? WorksheetId { get; set; }

        public string RecordTitle { get; set; }

        public bool HasWorkpaperRecord => WorkpaperRecordId != null;

        public List<ExportAuditHistoryDto> AuditHistories { get; set; }

        public bool HasAuditLogs => AuditHistories.NotNullAny();

        /// <summary>
        /// Only messages with a user count, so a matter whose messages all lack a user gives false;
        /// Messages must stay non-null, because Any throws on null.
        /// </summary>
        public bool HasMessages => Messages.Any(m => m.IsUserMessage);

        public bool HasMessagesWithAttachments => Messages.Any(m => m.HasHyperlinks);

        public List<ExportMessageDto> Messages { get; set; } = new List<ExportMessageDto>();

        public List<HyperlinkDto> Hyperlinks { get; set; }

        public bool HasHyperlinks => Hyperlinks.NotNullAny();

        public List<ExportDocumentDto> Documents { get; set; } = new List<ExportDocumentDto>();

        public bool HasDocuments => Documents.NotNullAny();

        public List<Guid> AttachmentIds { get; set; } = new List<Guid>();
    }
}
