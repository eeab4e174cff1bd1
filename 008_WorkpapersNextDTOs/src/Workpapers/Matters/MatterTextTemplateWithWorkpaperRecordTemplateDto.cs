/*
 * Light text template view plus the workpaper record template as a plain string.
 */
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextTemplateWithWorkpaperRecordTemplateDto : MatterTextTemplateLightDto
	{
		public string WorkpaperRecordTemplate { get; set; }
	}
}
