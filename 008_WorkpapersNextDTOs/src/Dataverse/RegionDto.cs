/*
 * Region with a numeric id, a name and a code.
 */
namespace Workpapers.Next.DTOs.Dataverse   
{
    public class RegionDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
    }
}
