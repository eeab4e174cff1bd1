/*
 * Stage outcomes; Pending is zero, so an unset status reads as Pending.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum StageStatus
    {
        Pending = 0,
        Failed = 1,
        Completed = 2
    }
}
