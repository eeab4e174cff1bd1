/*
 * Journal roles for the income tax bot; one member, valued 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum IncomeTaxBotJournalRole
    {
        ReconcileIncomeTaxBalance = 1
    }
}
