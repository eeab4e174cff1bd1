using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates
{
    /// <summary>
    /// Section with workpaper record template Id's.
    /// </summary>
    public class SectionWithWorkpaperRecordTemplateIdsDto : SectionLightDto
    {
        /// <summary>
        /// Workpaper record template Id's.
        /// </summary>
        /// <example>["00000000-0000-0000-0000-000000000000"]</example>
        public List<Guid> WorkpaperRecordTemplateIds { get; set; }
    }
}
