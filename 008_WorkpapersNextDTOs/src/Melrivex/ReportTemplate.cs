/*
 * Describes a versioned report template stored at a path, optionally tied to a firm; IsDefault may
 * be left null.
 */
using System;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class ReportTemplate
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public Guid? FirmId { get; set; }
		public string StoragePath { get; set; }
		public bool IsFirmReportTemplate { get; set; }
		public int Version { get; set; }
		public bool? IsDefault { get; set; }
	}
}
