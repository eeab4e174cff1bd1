/*
 * Loan bot journal roles, interest and split balance reconciliations, from 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum LoanBotJournalRole
    {
        ReconcileInterestBalance = 1,
        ReconcileSplitBalances = 2
    }
}
