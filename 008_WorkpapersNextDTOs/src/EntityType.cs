/*
 * Names an entity type by numeric Id and links it to a WorkpaperEntityType value.
 */
namespace Workpapers.Next.DTOs
{
	public class EntityType
	{
		public int Id { get; set; }
		public string Name { get; set; }

		public WorkpaperEntityType WorkpaperEntityType { get; set; }
	}
}
