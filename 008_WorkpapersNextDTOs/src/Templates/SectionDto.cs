/*
 * Extends the section summary with the full V2 record templates that belong to the section.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates
{
    public class SectionDto : SectionLightDto
    {
        public IEnumerable<WorkpaperRecordTemplateV2Dto> WorkpaperRecordTemplates { get; set; }
    }
}
