/*
 * Binder template views. The light view holds name, validity dates, binder type, inactive and
 * excluded flags, and jurisdictions. The full view adds sections, record templates, excluded
 * record template ids, entity types and Dataverse defaults.
 */
using System;
using System.Collections.Generic;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTemplateDto: BinderTemplateLightDto
    {
        public List<BinderTemplateSectionDto> BinderTemplateSections { get; set; }
        public List<BinderRecordTemplateDto> BinderRecordTemplates { get; set; }
        /// <summary>
        /// Holds only ids, while BinderRecordTemplates holds full DTOs.
        /// </summary>
        public List<Guid> BinderRecordTemplateExclusions { get; set; }
        public List<EntityType> EntityTypes { get; set; }
        public bool IgnoreInheritedRecordTemplates { get; set; }
        public Guid? DataverseJobTypeId { get; set; }
        public Guid? SourceDataverseCabinetId { get; set; }
        public Guid? SourceDataverseDocumentTypeId { get; set; }
        public Guid? SourceDataverseDocumentStatusId { get; set; }
    }

    public class BinderTemplateLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsFirm { get; set; }
        /// <summary>
        /// ValidFrom and ValidTo are both nullable, so either end of the validity window may be
        /// unset.
        /// </summary>
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public BinderTypeLightDto BinderType { get; set; }
        public bool Inactive { get; set; }
        public bool Excluded { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }
}
