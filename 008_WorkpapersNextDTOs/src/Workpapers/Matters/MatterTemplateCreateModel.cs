/*
 * Template create request: the update fields plus type, workpaper record template id, group flag
 * and master flag.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTemplateCreateModel : MatterTemplateUpdateModel
	{
		public MatterType Type { get; set; }
		public Guid WorkpaperRecordTemplateId { get; set; }
		public bool IsGroup { get; set; }
		public bool IsMaster { get; set; }
	}
}
