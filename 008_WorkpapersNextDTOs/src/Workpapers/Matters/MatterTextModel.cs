/*
 * Minimal IMatterText implementation holding just a title and description.
 */
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTextModel : IMatterText
	{
		public string Title { get; set; }
		public string Description { get; set; }
	}
}
