/*
 * Account roles for the loan bot: the initiating account at zero, balance splits at 1 to 6, then
 * interest and bank fees.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum LoanBotAccountRole
    {
        InitiatingAccount = 0,
        Balance = 1,
        UnexpiredBalance = 2,
        CurrentBalance = 3,
        CurrentUnexpiredBalance = 4,
        NonCurrentBalance = 5,
        NonCurrentUnexpiredBalance = 6,
        Interest = 7,
        BankFees = 8
    }
}
