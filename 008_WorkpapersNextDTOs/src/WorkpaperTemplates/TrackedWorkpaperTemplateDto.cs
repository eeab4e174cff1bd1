/*
 * Extends WorkpaperTemplateLightDto with a list of tracked template views.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
{
    public class TrackedWorkpaperTemplateDto : WorkpaperTemplateLightDto
    {
        public List<TrackedTemplateDto> Templates { get; set; }
    }
}
