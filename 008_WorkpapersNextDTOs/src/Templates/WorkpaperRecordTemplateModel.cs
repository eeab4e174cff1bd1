/*
 * Input model for a record template. It refers to related sections, commands, account types and
 * binder types by id, where the full DTO nests objects. Matter templates and the template itself
 * come in as create models.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Workpapers.Matters;

namespace Workpapers.Next.DTOs.Templates
{
    public class WorkpaperRecordTemplateModel
    {
        public string Title { get; set; }

        public string SheetName { get; set; }

        public string DefaultNotes { get; set; }

        public string Description { get; set; }

        public string Reference { get; set; }

        public bool AlwaysShow { get; set; }

        public bool IsActive { get; set; }

        public int NoOfReconciliations { get; set; }

        public bool AllowAiAutoInsertSuggestion { get; set; }

        public bool FilterByEntityTypes { get; set; }

        public List<EntityType> EntityTypes { get; set; }

        public RollOverOption RollOverOption { get; set; }

        public bool StrictPeriods { get; set; }

        /// <summary>
        /// Holds only the id of the tracked template, where the DTO nests the object itself.
        /// </summary>
        public Guid? TrackingWorkpaperRecordTemplateId { get; set; }

        public Guid? RolloverTemplateMappingId { get; set; }

        /// <summary>
        /// Nullable, so a missing approved version stays distinct from version zero.
        /// </summary>
        public int? TrackingWorkpaperRecordTemplateVersionApproved { get; set; }

        public List<TemplateCategory> Categories { get; set; }

        public List<Guid> SectionIds { get; set; }

        public List<MatterTemplateCreateModel> MatterTemplates { get; set; }

        public List<Guid> CommandIds { get; set; }

        /// <summary>
        /// Account types are keyed by int, unlike the Guid ids in the other lists.
        /// </summary>
        public List<int> AccountTypeIds { get; set; }

        public List<Guid> BinderTypeIds { get; set; }

        public bool ImplementedV2 { get; set; }

        public bool ImplementedV3 { get; set; }

        public bool RestrictOnePerBinder { get; set; }

        // Use default of data as we don't want all existing binder types having a new field assigned.
        public WorkpaperRecordType WorkpaperRecordType { get; set; }

        public WorkpaperRecordMode WorkpaperRecordMode { get; set; }

        /// <summary>
        /// Nullable, matching the optional system role on the DTO.
        /// </summary>
        public WorkpaperRecordSystemRole? SystemRole { get; set; }

        public bool IsSystemTemplate { get; set; }

        public TemplateCreateModel Template { get; set; }

        public List<string> KeyValuePrefixes { get; set; }

        public List<Jurisdiction> Jurisdictions { get; set; }
    }

   

   
}
