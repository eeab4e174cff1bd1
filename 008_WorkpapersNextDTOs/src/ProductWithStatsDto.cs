/*
 * Extends the light product with quantity, paid quantity, use and active-user counts; the
 * connection count may be null.
 */
namespace Workpapers.Next.DTOs
{
    public class ProductWithStatsDto : ProductLightDto
    {
        public int Quantity { get; set; }
        public int PaidQuantity { get; set; }
        public int NoOfUses { get; set; }
        public int NoOfActiveUsers { get; set; }
        public int? NoOfConnections { get; set; }
    }
}
