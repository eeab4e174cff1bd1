/*
 * Matter audit message codes; the first four match the other message enums, and assignment changes
 * use 170 to 190.
 */
namespace Workpapers.Next.DTOs.AuditHistories
{
    public enum MatterAuditMessage
    {
        Created = 10,
        Updated = 20,
        Deleted = 30,
        StatusChanged = 40,
        HyperlinkDeleted = 150,
        AssignToUser = 170,
        AssignToRole = 180,
        Unassigned = 190
    }
}
