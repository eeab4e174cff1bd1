/*
 * Built-in binder statuses spaced from 0 to 120, so their values rise in listed order.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum SystemBinderStatus
    {
        NotStarted = 0,
        InProgress = 10,
        WaitClient = 50,
        Review = 80,
        Completed = 100,
        OnHold = 110,
        Cancelled = 120
    }
}
