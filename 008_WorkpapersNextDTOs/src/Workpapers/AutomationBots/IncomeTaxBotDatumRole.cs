/*
 * Income tax bot datum roles share names with LoanBotDatumRole but not values: BalanceReconciled
 * is 2 here and 12 there.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum IncomeTaxBotDatumRole
    {
        IncomeTaxExpense = 1,
        BalanceReconciled = 2,
        SkipBalanceCheck = 3
    }
}
