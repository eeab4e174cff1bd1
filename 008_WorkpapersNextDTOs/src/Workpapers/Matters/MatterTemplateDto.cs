/*
 * Full matter template view that adds period settings, IncludePeriod with optional start and end
 * dates, and lists of entity types and jurisdictions.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTemplateDto : MatterTemplateLightDto
	{
		public IncludePeriod IncludePeriod { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public List<EntityType> EntityTypes { get; set; }
		public List<Jurisdiction> Jurisdictions { get; set; }
	}
}
