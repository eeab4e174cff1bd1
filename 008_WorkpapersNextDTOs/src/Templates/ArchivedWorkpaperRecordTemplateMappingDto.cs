/*
 * Adds the template's title and reference and a short view of the mapped template to the light
 * archived mapping.
 */
namespace Workpapers.Next.DTOs.Templates
{
    public class ArchivedWorkpaperRecordTemplateMappingDto : ArchivedWorkpaperRecordTemplateMappingLightDto
    {
        public string WorkpaperRecordTemplateTitle { get; set; }
        public string WorkpaperRecordTemplateReference { get; set; }

        public WorkpaperRecordTemplateUltraLightDto MappedWorkpaperRecordTemplate { get; set; }
    }
}
