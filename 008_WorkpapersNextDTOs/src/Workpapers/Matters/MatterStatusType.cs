/*
 * Matter workflow states 0 to 5, with Created as the default.
 */
namespace Workpapers.Next.DTOs.Workpapers.Matters
{
    public enum MatterStatusType
    {
        Created = 0,
        ReadyToSend = 1,
        Sent = 2,
        InProgress = 3,
        Actioned = 4,
        Resolved = 5
    }
}
