/*
 * Counts uses of a named template, with a flag for firm templates.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class WorkpaperTemplateStat
    {
        public int Count { get; set; }

        public string TemplateName { get; set; }

        public bool IsFirmTemplate { get; set; }
    }
}
