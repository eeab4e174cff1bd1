/*
 * Holds usage figures for one product: a nullable quantity and a nullable active connection count,
 * plus a required count of uses.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class FirmUsageStat
    {
        public int? Quantity { get; set; }

        public int Uses { get; set; }

        public int? ActiveConnections { get; set; }

        public string ProductName { get; set; }

        public int ProductId { get; set; }
    }
}
