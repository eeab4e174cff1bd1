/*
 * Counts workpaper inserts per product and firm, and holds both the product id and the firm id as
 * strings.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class InsertWorkpaperResult
    {
        public int Count { get; set; }

        public string ProductId { get; set; }

        public string ProductName { get; set; }

        public string FirmName { get; set; }

        public string FirmId { get; set; }
    }
}
