/*
 * Describes a starter file at a storage path for a product and period date, linked to a starter
 * pack by both id and object.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class Starter
	{
		public string Name { get; set; }
		public Guid Id { get; set; }
		public Guid ProductId { get; set; }
		public Guid? FirmId { get; set; }
		public DateTime PeriodDate { get; set; }
		public int StarterPackId { get; set; }
		public string StoragePath { get; set; }
		public bool IsFirmStarter { get; set; }

		public StarterPack StarterPack { get; set; }
	}
}
