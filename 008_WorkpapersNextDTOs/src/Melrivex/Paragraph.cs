/*
 * Holds one numbered paragraph of content text.
 */
namespace Workpapers.Next.DTOs.Melrivex
{
	public class Paragraph
	{
		public int Id { get; set; }
		public string Content { get; set; }
	}
}
