/*
 * Extends Product with quantities, use counts, active users and an optional connection count.
 */
namespace Workpapers.Next.DTOs
{
	public class ProductStat : Product
	{
		public int Quantity { get; set; }
		public int PaidQuantity { get; set; }
		public int NoOfUses { get; set; }
		public int NoOfActiveUsers { get; set; }
		public int? NoOfConnections { get; set; }
	}
}
