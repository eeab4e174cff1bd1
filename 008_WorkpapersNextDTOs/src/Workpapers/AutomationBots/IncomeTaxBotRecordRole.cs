/*
 * Record roles for the income tax bot; its single member is 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum IncomeTaxBotRecordRole
    {
        IncomeTaxWorkpaper = 1
    }
}
