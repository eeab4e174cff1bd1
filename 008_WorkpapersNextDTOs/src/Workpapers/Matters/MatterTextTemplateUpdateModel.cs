/*
 * Update request for a matter text template; workpaper record templates are referenced by Guid and
 * account types by int id, whereas MatterTextTemplateDto returns full light DTOs.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextTemplateUpdateModel
	{
		public string Name { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }

		public List<EntityType> EntityTypes { get; set; }
		public List<MatterType> MatterTypes { get; set; }
		public List<Guid> WorkpaperRecordTemplates { get; set; }
		public List<int> AccountTypes { get; set; }
	}
}
