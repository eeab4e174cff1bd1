/*
 * Identifies a starter pack by an int id and a name.
 */
namespace Workpapers.Next.DTOs
{
    public class StarterPackDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
