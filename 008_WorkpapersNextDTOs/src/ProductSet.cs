/*
 * Groups products into a set sold by a subscription unit, with a flag for whether the set is
 * granted with a trial.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class ProductSet
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string SubscriptionUnit { get; set; }
		public bool GrantedWithTrial { get; set; }
		public IEnumerable<Product> Products { get; set; }
	}
}
