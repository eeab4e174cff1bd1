/*
 * Extends Subscription with its Firm and a count of uses.
 */
namespace Workpapers.Next.DTOs
{
	public class SubscriptionStat : Subscription
	{
		public Firm Firm { get; set; }
		public int NoOfUses { get; set; }
	}
}
