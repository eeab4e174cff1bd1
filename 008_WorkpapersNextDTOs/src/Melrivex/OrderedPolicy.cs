/*
 * Places a Policy at a SortOrder within a firm report setting, with flags for default inclusion
 * and inactivity.
 */
using System;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class OrderedPolicy
	{
		public Guid Id { get; set; }
		public int FirmReportSettingId { get; set; }
		public Guid PolicyId { get; set; }
		public int SortOrder { get; set; }
		public bool IncludeByDefault { get; set; }
		public bool Inactive { get; set; }

		public Policy Policy { get; set; }
	}
}
