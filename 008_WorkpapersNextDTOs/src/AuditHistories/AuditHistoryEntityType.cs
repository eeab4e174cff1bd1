/*
 * Identifies which kind of object an audit history entry concerns, numbered from 1.
 */
namespace Workpapers.Next.DTOs.AuditHistories
{
    public enum AuditHistoryEntityType
    {
        Binder = 1,
        Worksheet = 2,
        WorkpaperRecord = 3,
        Matter = 4,
        KeyValue = 5,
        Journal = 6
    }
}
