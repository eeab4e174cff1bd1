/*
 * Describes a versioned policy made up of paragraphs, optionally tied to a firm and to a master
 * policy.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class Policy
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Title { get; set; }
		public Guid? FirmId { get; set; }
		public int Version { get; set; }
		public Guid? MasterPolicyId { get; set; }
		public IEnumerable<Paragraph> Paragraphs { get; set; }

		/// <summary>
		/// True exactly when FirmId has a value; a policy with a null FirmId reports false.
		/// </summary>
		public bool IsFirmPolicy => FirmId.HasValue;
		public bool? HasUpdate { get; set; }
		public DateTime ModifiedDate { get; set; }
	}
}
