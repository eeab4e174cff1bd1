/*
 * Holds a nullable usage count for a product at a firm, with FirmId as a string.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class ProductUsageResult
    {
        public int? Count { get; set; }

        public int? ProductId { get; set; }

        public string FirmName { get; set; }

        public string FirmId { get; set; }
    }
}
