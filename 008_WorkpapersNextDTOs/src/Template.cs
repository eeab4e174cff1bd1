/*
 * Points to a template file's storage path, along with its period type and optional end date.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class Template
	{
		public Guid Id { get; set; }
		public string PeriodType { get; set; }
		public DateTime? EndDate { get; set; }
		public string StoragePath { get; set; }
	}
}
