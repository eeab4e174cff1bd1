/*
 * Groups workpaper templates under a named section and refers to its product by both Guid and
 * name.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class Section
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Reference { get; set; }
		public IEnumerable<WorkpaperTemplate> WorkpaperTemplates { get; set; }
		public Guid ProductId { get; set; }
		public string ProductName { get; set; }
	}
}
