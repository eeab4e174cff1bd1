/*
 * Journal kinds in three bands: plain and adjustment journals at 0 and 1, imported ones at 10 to
 * 13, and balancing, rollover, automated and reversal journals at 100 to 103.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Journals
{
    public enum JournalType
    {
        /// <summary>
        /// Journal is the zero value, so an unset JournalType reads as a plain journal.
        /// </summary>
        Journal = 0,

        [Description("Opening Balance Adjustment Journal")]
        OpeningBalanceAdjustmentJournal = 1,

        [Description("Imported Trial Balance")]
        ImportedTrialBalance = 10,

        [Description("Imported Movement Journal")]
        ImportedMovementJournal = 11,

        [Description("Imported Transaction")]
        ImportedTransaction = 12,

        [Description("Imported Opening Balance")]
        ImportedOpeningBalance = 13,

        [Description("Balancing Journal")] BalancingJournal = 100,

        [Description("Opening Balance Rolled Over")]
        OpeningBalanceRolledOver = 101,

        Automated = 102,

        [Description("Opening Balance Reversal")]
        OpeningBalanceReversal = 103
    }
}
