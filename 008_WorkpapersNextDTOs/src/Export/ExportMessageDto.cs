/*
 * Holds audit history entries and messages in export form. An audit entry can be built empty, or
 * built from an AuditHistoryDto plus a time offset, which MapAuditHistory copies over.
 */
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers;
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.AuditHistories;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportAuditHistoryDto
    {
        public Guid Id { get; set; }

        public Guid AuditedEntityId { get; set; }

        public string User { get; set; }

        public string Message { get; set; }

        public DateTime Date { get; set; }

        public ExportAuditHistoryDto() { }

        public ExportAuditHistoryDto(AuditHistoryDto dto, TimeSpan offset)
        {
            MapAuditHistory(dto, offset);
        }

        public void MapAuditHistory(AuditHistoryDto dto, TimeSpan offset)
        {
            // Only the user name, message and offset-adjusted date are copied; Id and
            // AuditedEntityId keep their defaults, and a missing user leaves User null.
            User = dto.User?.FullName;
            Message = dto.Message;
            Date = dto.Date.AdjustDateTimeForOffset(offset);
        }
    }

    public class ExportMessageDto
    {
        public string User { get; set; }

        /// <summary>
        /// A null or empty User marks a message with no user author, and the matter's HasMessages
        /// ignores such messages.
        /// </summary>
        public bool IsUserMessage => !string.IsNullOrEmpty(User);

        public MessageType Type { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Content { get; set; }

        public List<HyperlinkDto> Hyperlinks { get; set; }

        public bool HasHyperlinks => Hyperlinks.NotNullAny();

        public List<ExportDocumentDto> Documents { get; set; } = new List<ExportDocumentDto>();

        public bool HasDocuments => Documents.NotNullAny();
    }
}
