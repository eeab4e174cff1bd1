/*
 * Trial balance sections, with balance sheet as zero and profit and loss as 1.
 */
namespace Workpapers.Next.DTOs.Export
{
    public enum TrialBalanceSection
    {
        BalanceSheet = 0,
        ProfitAndLoss = 1
    }
}
