/*
 * Names a section by its long Id and reference within a product.
 */
namespace Workpapers.Next.DTOs
{
	public class LegacySection
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string SectionRef { get; set; }
		public long ProductId { get; set; }
	}
}
