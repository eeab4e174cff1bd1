/*
 * Names a starter pack by numeric Id.
 */
namespace Workpapers.Next.DTOs
{
	public class StarterPack
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
