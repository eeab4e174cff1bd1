/*
 * Names a role by numeric Id.
 */
namespace Workpapers.Next.DTOs
{
	public class Role
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
