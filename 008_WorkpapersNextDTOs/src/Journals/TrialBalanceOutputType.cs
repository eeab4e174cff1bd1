/*
 * Column layouts for trial balance output, each labelled through DescriptionAttribute; DebitCredit
 * is the zero default.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Journals
{
    public enum TrialBalanceOutputType
    {
        [Description("Debit/Credit")] DebitCredit = 0,
        [Description("Imported/Adjustments")] Adjustments = 1,
        [Description("Opening Balances/Movements")] OpeningBalances = 2
    }
}
