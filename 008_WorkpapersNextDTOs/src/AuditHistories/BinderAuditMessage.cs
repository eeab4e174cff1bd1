/*
 * Codes for binder audit history messages. Values are explicit and not contiguous, so a member's
 * number does not depend on its position in the list.
 */
namespace Workpapers.Next.DTOs.AuditHistories
{
    public enum BinderAuditMessage
    {
        Created = 10,
        Updated = 20,
        Deleted = 30,
        StatusChanged = 40,
        WorkpaperRecordDeleted = 80,
        WorksheetDeleted = 90,
        MatterDeleted = 110,
        ChangedAuthorisedUser = 120,
        Activated = 130,
        ImportedTrialBalance = 140,
        ToDoFlag = 210,
        DoneFlag = 220,
        RemoveFlag = 230,
        Archived = 280,
        Unarchived = 281
    }
}
