/*
 * A template with its inherited active version, the list of all its versions and an optional
 * approved tracking version number.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates
{
    public class TemplateDto : TemplateLightDto
    {
        public List<TemplateVersionLightDto> Versions { get; set; }

        public int? TrackingTemplateVersionApproved { get; set; }
    }


}
