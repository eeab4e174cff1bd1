/*
 * Holds a named usage count per firm and product, where both ids and LastUsed are plain strings.
 */
namespace Workpapers.Next.DTOs.Stats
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
}
