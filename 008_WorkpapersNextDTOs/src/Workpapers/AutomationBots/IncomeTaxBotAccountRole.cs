/*
 * Account roles for the income tax bot; InitiatingAccount is zero.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum IncomeTaxBotAccountRole
    {
        InitiatingAccount = 0,
        IncomeTaxExpense = 1,
        IncomeTaxPayable = 2
    }
}
