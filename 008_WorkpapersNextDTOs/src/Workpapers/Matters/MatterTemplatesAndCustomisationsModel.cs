/*
 * Bundles a list of checklist item create models with one workpaper record template customisation
 * create model in a single request.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTemplatesAndCustomisationsModel
	{
		public List<MatterTemplateCreateModel> ChecklistItems { get; set; }
		public WorkpaperRecordTemplateCustomisationCreateModel WorkpaperTemplateCustomisation { get; set; }
	}
}
