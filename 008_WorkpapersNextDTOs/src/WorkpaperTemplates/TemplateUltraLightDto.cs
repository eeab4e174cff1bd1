/*
 * Shared base for template views: the template id, its workpaper template id, its period type and
 * an optional end date.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
{
    public class TemplateUltraLightDto
    {
        public Guid WorkpaperTemplateId { get; set; }
        public Guid Id { get; set; }
        public PeriodType PeriodType { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
