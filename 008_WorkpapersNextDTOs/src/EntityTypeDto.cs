/*
 * Pairs a numeric id and a name with a WorkpaperEntityType value.
 */
namespace Workpapers.Next.DTOs
{
    public class EntityTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public WorkpaperEntityType WorkpaperEntityType { get; set; }
    }
}
