/*
 * Full matter text template view: the light fields plus entity types and matter types, with
 * account types and workpaper record templates given as light DTOs rather than ids.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextTemplateDto : MatterTextTemplateLightDto
	{
		public List<EntityType> EntityTypes { get; set; }
		public List<AccountTypeLightDto> AccountTypes { get; set; }
		public List<WorkpaperRecordTemplateLightDto> WorkpaperRecordTemplates { get; set; }
		public List<MatterType> MatterTypes { get; set; }
	}
}
