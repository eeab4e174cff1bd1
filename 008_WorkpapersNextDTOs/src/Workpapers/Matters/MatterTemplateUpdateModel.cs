/*
 * Template update request holding text, period settings, entity type and jurisdiction lists, an
 * optional parent and a sort order; Id is nullable here, unlike the Guid Id on
 * MatterTemplateLightDto.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTemplateUpdateModel
	{
		public Guid? Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public IncludePeriod IncludePeriod { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public List<EntityType> EntityTypes { get; set; }
		public List<Jurisdiction> Jurisdictions { get; set; }
		
		public Guid? ParentId { get; set; }
		public int SortOrder { get; set; }
	}
}
