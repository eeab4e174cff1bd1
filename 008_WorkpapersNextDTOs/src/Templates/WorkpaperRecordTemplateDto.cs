/*
 * Defines the record template DTO hierarchy, where each level adds fields to the one below. The
 * ultra-light form holds identity, text and type enums. The light form adds the active and
 * excluded states and the sections. An abstract base adds rollover and template settings. The full
 * DTO adds commands, account and binder types, feedback, matters and tracking links. The full DTO
 * has two empty subclasses, an obsolete V2 form derives from the base instead, and a separate note
 * DTO holds the feedback entries that the full DTO lists.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.Matters;

namespace Workpapers.Next.DTOs.Templates
{
    /// <summary>
    /// Used  when updated record
    /// </summary>
    public class TrackedWorkpaperRecordTemplateDto : WorkpaperRecordTemplateLightDto
    {
        /// <summary>
        /// Holds the tracked templates. The light form it derives from has no Templates member, so
        /// there is nothing for this list to clash with.
        /// </summary>
        public List<TrackedTemplateDto> Templates { get; set; }
    }

    /// <summary>
    /// Smallest form, also used as the rollover mapping target and in template usage statistics.
    /// </summary>
    public class WorkpaperRecordTemplateUltraLightDto
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        public bool IsFirm { get; set; }

        public WorkpaperRecordType WorkpaperRecordType { get; set; }

        public WorkpaperRecordMode WorkpaperRecordMode { get; set; }

        public WorkpaperRecordSystemRole? SystemRole { get; set; }

        public string DefaultNotes { get; set; }

        public bool ImplementedV2 { get; set; }

        public bool ImplementedV3 { get; set; }

        public bool RollOver { get; set; }

        public List<Core.Enums.Jurisdiction> Jurisdictions { get; set; }
    }

    public class WorkpaperRecordTemplateLightDto : WorkpaperRecordTemplateUltraLightDto
    {
        public bool IsStrict { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Nullable, so an unset exclusion state is kept separate from false.
        /// </summary>
        public bool? IsExcluded { get; set; }

        public SectionLightDto[] Sections { get; set; }

        public bool HasUnapprovedTemplateChanges { get; set; }
    }

    public class WorkpaperRecordTemplateDto : WorkpaperRecordTemplateBaseDto
    {
        public string SheetName { get; set; }

        public List<CommandDto> Commands { get; set; }

        public List<AccountTypeDto> AccountTypes { get; set; }

        public List<BinderTypeLightDto> BinderTypes { get; set; }

        public List<WorkpaperRecordTemplateNoteDto> Feedback{ get; set; }

        public List<TemplateCategory> Categories { get; set; }

        public List<MatterTemplateDto> MatterTemplates { get; set; }

        /// <summary>
        /// Nests the tracked template in its light form, along with that template's own Templates
        /// list.
        /// </summary>
        public TrackedWorkpaperRecordTemplateDto TrackingWorkpaperRecordTemplate { get; set; }

        public WorkpaperRecordTemplateUltraLightDto RolloverTemplateMapping { get; set; }

        public List<string> KeyValuePrefixes { get; set; }

        public bool RestrictOnePerBinder { get; set; }

        /// <summary>
        /// Holds EntityType values directly, whereas the V2 form holds EntityTypeDto objects.
        /// </summary>
        public IEnumerable<EntityType> EntityTypes { get; set; }

        public bool IsSystemTemplate { get; set; }

        public WorkpaperRecordTemplateCustomisationDto Customisation { get; set; }
    }


    // Use this to allow custom implementation per version

    /// <summary>
    /// Use for minimal data when creating binder
    /// </summary>
    public class WorkpaperRecordTemplateAsSuperDto : WorkpaperRecordTemplateDto
    {
    }

    /// <summary>
    /// Adds no members and differs from the full DTO only by type.
    /// </summary>
    public class WorkpaperRecordTemplateAsFirmDto : WorkpaperRecordTemplateDto
    {
    }

    /// <summary>
    /// Marked Obsolete, so any use of this type compiles with a warning.
    /// </summary>
    [Obsolete("Version 2")]
    public class WorkpaperRecordTemplateV2Dto : WorkpaperRecordTemplateBaseDto
    {
        /// <summary>
        /// Read-only alias for Title, with no setter of its own.
        /// </summary>
        public string Name => Title;

        public string ShortName { get; set; }

        /// <summary>
        /// A single string here, unlike the full DTO's list of CommandDto.
        /// </summary>
        public string Commands { get; set; }

        [Obsolete("Used by V1 Only")]
        public long? RolloverCode { get; set; }

        [Obsolete("Used by V1 Only")]
        public long Int64Id { get; set; }

        [Obsolete("Used by V2 Only")]
        public string DownloadPath { get; set; }

        public IEnumerable<EntityTypeDto> EntityTypes { get; set; }
    }



    /// <summary>
    /// Abstract, so only its subclasses can be created. It adds the section, reconciliation count,
    /// flags, rollover option and template list.
    /// </summary>
    public abstract class WorkpaperRecordTemplateBaseDto : WorkpaperRecordTemplateLightDto
    {
        public SectionLightDto Section { get; set; }


        public bool AlwaysShow { get; set; }


        public int NoOfReconciliations { get; set; }


        public bool AllowAiAutoInsertSuggestion { get; set; }


        public bool FilterByEntityTypes { get; set; }

        public RollOverOption RollOverOption { get; set; }

        /// <summary>
        /// Declared as an IEnumerable of TemplateDto and inherited by both the full form and the V2
        /// form.
        /// </summary>
        public IEnumerable<TemplateDto> Templates { get; set; }

    }

    /// <summary>
    /// Derives from the light form rather than the base, so its list of TemplateWithStoragePathDto
    /// is its only Templates member.
    /// </summary>
    public class WorkpaperRecordTemplateLightWithTemplatesDto : WorkpaperRecordTemplateLightDto
    {
        public List<TemplateWithStoragePathDto> Templates { get; set; }
    }

    /// <summary>
    /// Holds one feedback note on a record template, with its type, status, creator and timestamps.
    /// ImplementedVersion is nullable, while the three dates are not.
    /// </summary>
    public class WorkpaperRecordTemplateNoteDto
    {
        public Guid Id { get; set; }

        public Guid WorkpaperRecordTemplateId { get; set; }

        public WorkpaperRecordTemplateNoteType Type { get; set; }

        public string Notes { get; set; }

        public UserUltraLightDto CreatedBy { get; set; }

        public WorkpaperRecordTemplateNoteStatus Status { get; set; }

        public int? ImplementedVersion { get; set; }

        public DateTime StatusChangedDate { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }
    }
}
