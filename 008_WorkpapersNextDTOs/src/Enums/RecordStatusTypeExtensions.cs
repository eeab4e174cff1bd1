/*
 * True only for Approved or Complete; a null status yields false.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public static class RecordStatusTypeExtensions
    {
        public static bool IsAnApprovedState(this RecordStatusType? type) => type == RecordStatusType.Approved || type == RecordStatusType.Complete;
    }
}
