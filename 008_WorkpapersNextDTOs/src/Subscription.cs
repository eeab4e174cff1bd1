/*
 * Records a subscription to a product set: quantity and paid quantity, expiry, trial state,
 * monthly fee, wholesaler and starter pack.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class Subscription
	{
		public int Id { get; set; }
		public ProductSet ProductSet { get; set; }
		public int Quantity { get; set; }
		/// <summary>
		/// Nullable, and Expired is a separate flag, so nothing in this class computes the expired
		/// state from this date.
		/// </summary>
		public DateTime? ExpiryDate { get; set; }
		public bool Expired { get; set; }
		public int WholesalerId { get; set; }
		public int StarterPackId { get; set; }
		public bool IsTrial { get; set; }
		public int PaidQuantity { get; set; }
		public string Comments { get; set; }
		public decimal MonthlyFee { get; set; }
		public DateTime? PaidSubscriptionStartDate { get; set; }
		public Wholesaler Wholesaler { get; set; }
		public StarterPack StarterPack { get; set; }
	}
}
