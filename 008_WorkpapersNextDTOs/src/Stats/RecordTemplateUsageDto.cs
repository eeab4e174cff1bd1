/*
 * Pairs a usage count with the ultra-light form of the record template being counted.
 */
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.DTOs.Stats
{
    public class RecordTemplateUsageDto
    {
        public int Count { get; set; }

        public WorkpaperRecordTemplateUltraLightDto RecordTemplate { get; set; }
    }
}
