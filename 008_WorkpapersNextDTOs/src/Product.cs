/*
 * Describes a product with its Excel id, live flag and subscription unit, and the sections that
 * group its workpaper templates.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class Product
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public int ExcelId { get; set; }
		public string Description { get; set; }
		public bool IsLive { get; set; }
		public string SubscriptionUnit { get; set; }
		public IEnumerable<Section> Sections { get; set; }
	}
}
