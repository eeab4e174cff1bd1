/*
 * Counts downloads of a named starter per firm, with FirmId as a string.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class StarterDownloadResult
    {
        public int Count { get; set; }

        public string StarterName { get; set; }

        public string FirmName { get; set; }

        public string FirmId { get; set; }
    }
}
