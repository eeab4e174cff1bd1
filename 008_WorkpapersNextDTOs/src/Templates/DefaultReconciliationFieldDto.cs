/*
 * Read view of a default reconciliation field. Its Id is a string, and Classification stays null
 * unless it is set.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Templates
{
    public class DefaultReconciliationFieldDto
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string NamedRange { get; set; }

        public Classification? Classification { get; set; } = null;
    }

}
