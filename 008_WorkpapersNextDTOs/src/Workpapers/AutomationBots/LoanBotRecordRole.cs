/*
 * Record roles for the loan bot; its single member is 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum LoanBotRecordRole
    {
        LoanWorkpaper = 1
    }
}
