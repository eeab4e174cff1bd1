/*
 * Create request for a matter text template, adding IsFirm to the update fields.
 */
namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextTemplateCreateModel : MatterTextTemplateUpdateModel
	{
		public bool IsFirm { get; set; }
	}
}
