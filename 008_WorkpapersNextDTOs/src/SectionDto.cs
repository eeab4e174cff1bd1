/*
 * Extends SectionLightDto with the section's workpaper templates as a sequence.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.WorkpaperTemplates;

namespace Workpapers.Next.DTOs
{
    public class SectionDto: SectionLightDto
    {
        public IEnumerable<WorkpaperTemplateDto> WorkpaperTemplates { get; set; }
    }
}
