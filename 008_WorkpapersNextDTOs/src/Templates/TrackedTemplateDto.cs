/*
 * A tracked template with all its versions. Here ActiveVersion is an int number, not a version
 * object.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates
{
    public class TrackedTemplateDto : TemplateUltraLightDto
    {
        public int ActiveVersion { get; set; }
        public List<TemplateVersionLightDto> Versions { get; set; }
    }
}
