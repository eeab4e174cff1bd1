/*
 * Defines a three-level binder DTO chain. BinderUltraLightDto holds identity, type, status,
 * client, dates, version and storage state. BinderLightDto adds the four role users, setup wizard
 * status and jurisdiction. BinderDto adds binder users, sources, details, field values, columns
 * and three matter counts. BinderListItemDto and its client subclass are a separate id-and-name
 * pair.
 */
using System;
using System.Collections.Generic;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Clients;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.CustomStatus;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Binders
{
    /// <summary>
    /// Full binder view; it inherits every property of BinderLightDto and BinderUltraLightDto.
    /// </summary>
    public class BinderDto : BinderLightDto
    {
        public IEnumerable<BinderUserDto> BinderUsers { get; set; }
        public SourceLightDto Source { get; set; }
        public ExportSourceLightDto ExportSource { get; set; }
        public Guid? ExternalReportingSystemId { get; set; }
        public BinderDetailDto Detail { get; set; }
        public List<BinderFieldValueDto> FieldValues { get; set; }
        public string Description { get; set; }
        public List<BinderColumnDto> Columns { get; set; }
        public string FirmName { get; set; }
        public bool IsRolledOver { get; set; }
        public bool BulkInsertInitialised { get; set; }
        /// <summary>
        /// Three separate MatterCountDto values hold the counts for internal notes, client queries
        /// and checklist items.
        /// </summary>
        public MatterCountDto InternalNotesCount { get; set; }
        public MatterCountDto ClientQueriesCount { get; set; }
        public MatterCountDto ChecklistItemsCount { get; set; }
    }

    public class BinderLightDto : BinderUltraLightDto
    {
        public UserLightDto Partner { get; set; }
        public UserLightDto Manager { get; set; }
        public UserLightDto Reviewer { get; set; }
        public UserLightDto Preparer { get; set; }
        public BinderSetupWizardStatus? SetupWizardStatus { get; set; }
        public Jurisdiction Jurisdiction { get; set; }
    }

    public class BinderUltraLightDto
    {
        public Guid Id { get; set; }
        public BinderTypeLightDto BinderType { get; set; }
        public BinderStatusDto Status { get; set; }
        public ClientLightDto Client { get; set; }
        public string Name { get; set; }
        public string LastKnownPath { get; set; }
        public DateTime LastSyncTime { get; set; }
        public DateTime? CompletedDate { get; set; }
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// EndDate is non-nullable, while StartDate and CompletedDate may be null.
        /// </summary>
        public DateTime EndDate { get; set; }
        public int Version { get; set; }
        public bool Activated { get; set; }
        public bool AutomationInitialised { get; set; }
        /// <summary>
        /// DataVersion is a nullable decimal kept apart from the integer Version.
        /// </summary>
        public decimal? DataVersion { get; set; }
        public StorageState StorageState { get; set; }
        /// <summary>
        /// StoredDocumentId is nullable and StoredHyperlink is a string, so either may be absent
        /// whatever StorageState holds.
        /// </summary>
        public Guid? StoredDocumentId { get; set; }
        public string StoredHyperlink { get; set; }
    }

    public class BinderListItemDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Adds the owning client's id to a binder list item.
    /// </summary>
    public class BinderListItemClientDto : BinderListItemDto
    {
        public Guid ClientId { get; set; }
    }
}
