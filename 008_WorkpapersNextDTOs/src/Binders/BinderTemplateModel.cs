/*
 * Input for a binder template that folds the light and full template DTOs into one model. Record
 * templates are given as create models, and excluded ids go in Exclusions rather than
 * BinderRecordTemplateExclusions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTemplateModel
    {
        /// <summary>
        /// A plain Guid here, where the DTO carries a BinderTypeLightDto.
        /// </summary>
        public Guid BinderTypeId { get; set; }

        public string Name { get; set; }

        public DateTime? ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }
        public List<BinderTemplateSectionModel> BinderTemplateSections { get; set; }
        public List<BinderRecordTemplateCreateModel> BinderRecordTemplates { get; set; }
        public List<Guid> Exclusions { get; set; }
        public List<EntityType> EntityTypes { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
        public bool IgnoreInheritedRecordTemplates { get; set; }
        public Guid? DataverseJobTypeId { get; set; }
        public Guid? SourceDataverseCabinetId { get; set; }
        public Guid? SourceDataverseDocumentTypeId { get; set; }
        public Guid? SourceDataverseDocumentStatusId { get; set; }
        public bool Inactive { get; set; }
    }
}
