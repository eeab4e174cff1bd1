/*
 * Describes one audit-history entry: what action was taken on which entity (given by type and id),
 * by which user and when, and in which binder. It can also carry a message or message id, a
 * command, before and after custom statuses, counts, and an assigned user or role.
 */
using System;

using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.CustomStatus;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.AuditHistories
{
    public class AuditHistoryDto
    {
        public Guid Id { get; set; }
        public AuditHistoryAction Action { get; set; }
        public AuditHistoryEntityType AuditedEntityTypeId { get; set; }
        public Guid AuditedEntityId { get; set; }
        public UserUltraLightDto User { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public int? MessageId { get; set; }
        public Guid BinderId { get; set; }
        public CommandDto Command { get; set; }
        /// <summary>
        /// PreviousStatus and NextStatus are a before and after pair of custom statuses on the same
        /// entry.
        /// </summary>
        public CustomStatusDto PreviousStatus { get; set; }
        public CustomStatusDto NextStatus { get; set; }
        public string Title { get; set; }
        public int? MatterCount { get; set; }
        public int? ChatCount { get; set; }
        public UserLightDto AssignedToUser { get; set; }
        public BinderRole? AssignedToRole { get; set; }
        /// <summary>
        /// Properties has a private setter, so code outside this class can read it but cannot
        /// assign it.
        /// </summary>
        public string Properties { get; private set; }
    }
}
