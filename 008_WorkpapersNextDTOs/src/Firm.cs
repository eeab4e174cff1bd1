/*
 * Describes a firm with its CRM reference, address, subscriptions and creation date.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class Firm
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string CrmId { get; set; }
		public Address Address { get; set; }

		[Obsolete("Since add-in 2.2.1.x this is no longer used, it is available to all firms")]
		public bool AutoInsertFeature { get; set; }

		/// <summary>
		/// Each subscription carries its own product set, quantity, expiry and trial state.
		/// </summary>
		public IEnumerable<Subscription> Subscriptions { get; set; }
		public DateTime CreatedDate { get; set; }
	}
}
