using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
{
    /// <summary>
    /// Base shape shared by every workpaper template form; IsStrict on this side matches
    /// StrictPeriods on the models.
    /// </summary>
    public class WorkpaperTemplateLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }
        public bool IsFirm { get; set; }
        public bool IsStrict { get; set; }
        public bool IsActive { get; set; }
    }
    public class WorkpaperTemplateDto : WorkpaperTemplateLightDto
    {
        public SectionLightDto Section { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
        public bool AlwaysShow { get; set; }
        public string Commands { get; set; }
        public int NoOfReconciliations { get; set; }
        public bool AllowAiAutoInsertSuggestion { get; set; }
        public bool FilterByEntityTypes { get; set; }
        public IEnumerable<EntityTypeDto> EntityTypes { get; set; }
        public global::Workpapers.Next.DTOs.Enums.RollOverOption RollOverOption { get; set; }
        /// <summary>
        /// Null when no rollover code is set; Int64Id is a numeric id kept beside the Guid Id.
        /// </summary>
        public long? RolloverCode { get; set; }
        public long Int64Id { get; set; }
        /// <summary>
        /// Null means exclusion was not worked out for this response.
        /// </summary>
        public bool? IsExcluded { get; set; }
        public string DownloadPath { get; set; }
        public IEnumerable<TemplateDto> Templates { get; set; }
        /// <summary>
        /// The tracking source this template follows; it is null when the template tracks nothing.
        /// </summary>
        public TrackedWorkpaperTemplateDto TrackingWorkpaperTemplate { get; set; }
        /// <summary>
        /// Set when the tracking source has changes that this template has not yet approved.
        /// </summary>
        public bool HasUnapprovedTemplateChanges { get; set; }
        public List<WorkpaperTemplateNoteDto> Notes { get; set; }
    }

    public class WorkpaperTemplateLightWithTemplatesDto : WorkpaperTemplateLightDto
    {
        public List<TemplateWithStoragePathDto> Templates { get; set; }
    }

    /// <summary>
    /// The UpdateModel of a workpaper template
    /// </summary>
    public class WorkpaperTemplateUpdateModel
    {
        /// <summary>
        /// This is the unique constraint for a template.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// This is a short name for the template. 
        /// </summary>
        public string ShortName
        {
            get;
            set;
        }

        /// <summary>
        /// Use this to describe the relevance and the procedures for the template
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        public string Reference
        {
            get;
            set;
        }

        /// <summary>
        /// Determine when to run the templates based on PeriodType and Start of the period
        /// </summary>
        public bool AlwaysShow
        {
            get;
            set;
        }

        public string Commands
        {
            get;
            set;
        }

        /// <summary>
        /// When a template is created in release mode I need to be able to mark it as in-active
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }

        public int NoOfReconciliations
        {
            get;
            set;
        }

        /// <summary>
        /// If a template is marked as a non Feature, they will not appear in the AI auto insert list of templates
        /// </summary>
        public bool AllowAiAutoInsertSuggestion
        {
            get;
            set;
        }

        /// <summary>
        /// This is where we manage whether a template is filtered by entity types
        /// </summary>
        public bool FilterByEntityTypes
        {
            get;
            set;
        }

        /// <summary>
        /// The list of Entity Types that a template will be filtered by
        /// </summary>
        public List<int> EntityTypeIds { get; set; }

        /// <summary>
        /// Same rollover enum as on WorkpaperTemplateDto, so both shapes map one to one.
        /// </summary>
        public global::Workpapers.Next.DTOs.Enums.RollOverOption RollOverOption { get; set; }

        /// <summary>
        /// Maps to IsStrict on the read shapes.
        /// </summary>
        public bool StrictPeriods { get; set; }

        /// <summary>
        /// This is the ID of the tracking template that we are getting the workpaper from that has changes.
        /// </summary>
        public Guid? TrackingWorkpaperTemplateId { get; set; }

        /// <summary>
        /// This is the version that has been approved for this template.
        /// </summary>
        public int? TrackingWorkpaperTemplateVersionApproved { get; set; }

        /// <summary>
        /// Any feedback related to why this template was updated.
        /// </summary>
        public List<WorkpaperTemplateNoteCreateModel> WorkpaperTemplateNotes { get; set; }
    }

    /// <summary>
    /// The create model of the workpaper template.
    /// Notice that this inherits all of the information from the update model
    /// And additionally holds the SectionId and the Template
    /// </summary>
    public class WorkpaperTemplateCreateModel : WorkpaperTemplateUpdateModel
    {
        /// <summary>
        /// This is the ID of the section that this template belongs to
        /// </summary>
        public Guid SectionId { get; set; }
        /// <summary>
        /// The first template and its version, created together with the workpaper template.
        /// </summary>
        public TemplateCreateModel Template { get; set; }
    }
}
