/*
 * Two usage-statistic rows. WorkpaperNoUsageStat keeps its ids and its last-used value as strings
 * rather than Guid or DateTime, and both rows carry an int count.
 */
namespace Workpapers.Next.DTOs
{
    public class WorkpaperNoUsageStat
    {
        public string Name { get; set; }
        public string FirmId { get; set; }
        public string ProductId { get; set; }
        public string LastUsed { get; set; }
        public string ProductName { get; set; }
        public int Count { get; set; }
    }

    public class WorkpaperTemplateStat
    {
        public int Count { get; set; }
        public string TemplateName { get; set; }
        public bool IsFirmTemplate { get; set; }
    }
}
