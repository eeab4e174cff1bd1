/*
 * Template views and input models layered by inheritance. TemplateUltraLightDto is the shared
 * base, and the light, storage-path and tracked views each add their own Versions list.
 * TemplateDto adds the active version and an approved tracking version on top of the light view,
 * and TemplateCreateModel extends TemplateUpdateModel with an optional workpaper template id and a
 * version create model.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
{
    public class TemplateLightDto : TemplateUltraLightDto
    {
        public List<TemplateVersionLightDto> Versions { get; set; }
    }

    public class TemplateWithStoragePathDto : TemplateUltraLightDto
    {
        public List<TemplateVersionWithStoragePathDto> Versions { get; set; }
    }

    public class TemplateDto : TemplateLightDto
    {
        public TemplateVersionDto ActiveVersion { get; set; }
        public int? TrackingTemplateVersionApproved { get; set; }

    }

    public class TrackedTemplateDto : TemplateUltraLightDto
    {
        /// <summary>
        /// Here the active version is an int, while TemplateDto holds a full TemplateVersionDto.
        /// </summary>
        public int ActiveVersion { get; set; }
        public List<TemplateVersionLightDto> Versions { get; set; }
    }

    public class TemplateUpdateModel
    {
        public PeriodType PeriodType { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class TemplateCreateModel : TemplateUpdateModel
    {
        public Guid? WorkpaperTemplateId { get; set; }
        public TemplateVersionCreateModel TemplateVersion { get; set; }
    }
}
