/*
 * Title and description pair for one checklist item template in a bulk request.
 */
namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class BulkChecklistItemTemplateModel
	{
		public string Title { get; set; }
		public string Description { get; set; }
	}
}
