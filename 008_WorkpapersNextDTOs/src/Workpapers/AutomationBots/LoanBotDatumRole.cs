/*
 * Datum roles for the loan bot, numbered 0 to 15 without gaps. BankFee and BankFees are separate
 * members at 13 and 14, and Interest at 11 differs from InterestExpense at 2.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum LoanBotDatumRole
    {
        CurrentNonCurrentSplit = 0,
        UnexpiredSplit = 1,
        InterestExpense = 2,
        InterestPayment = 3,
        PrincipalPayment = 4,
        Balance = 5,
        UnexpiredBalance = 6,
        CurrentBalance = 7,
        CurrentUnexpiredBalance = 8,
        NonCurrentBalance = 9,
        NonCurrentUnexpiredBalance = 10,
        Interest = 11,
        BalanceReconciled = 12,
        BankFee = 13,
        BankFees = 14,
        SkipBalanceCheck = 15
    }
}
