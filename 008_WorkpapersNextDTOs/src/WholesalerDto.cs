/*
 * Identifies a wholesaler by an int id and a name.
 */
namespace Workpapers.Next.DTOs
{
    public class WholesalerDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
