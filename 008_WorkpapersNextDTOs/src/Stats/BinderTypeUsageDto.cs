/*
 * Pairs a binder type name with a nullable usage count.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class BinderTypeUsageDto
    {
        public int? Count { get; set; }

        public string BinderTypeName { get; set; }
    }
}
