/*
 * Names an office by its Guid Id.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class Office
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
	}
}
