/*
 * Key value audit message codes, numbered 10 to 40 like the other message enums.
 */
namespace Workpapers.Next.DTOs.AuditHistories
{
    public enum KeyValueAuditMessage
    {
        Created = 10,
        Updated = 20,
        Deleted = 30,
        StatusChanged = 40
    }
}
