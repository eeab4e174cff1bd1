/*
 * Names a wholesaler by numeric Id.
 */
namespace Workpapers.Next.DTOs
{
	public class Wholesaler
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
