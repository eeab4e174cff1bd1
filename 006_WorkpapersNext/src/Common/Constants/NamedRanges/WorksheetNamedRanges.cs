/*
 * Worksheet-level defined names. All of them except the two Reconcile prefixes start with "Tm_".
 */
namespace Workpapers.Next.Common.Constants.NamedRanges
{
    public static class WorksheetNamedRanges
    {
        public const string ChecklistItemsCount = "Tm_ChecklistItems";
        public const string TrialBalanceBalance = "Tm_TBBalance";
        public const string TrialBalanceAccount = "Tm_TBAccount";
        public const string TrialBalanceComparativeBalance = "Tm_ComparativeBalance";
        public const string Status = "Tm_Status";
        public const string GLAccount = "Tm_Account";
        public const string GLSubAccount = "Tm_Sub";
        /// <summary>
        /// These two end in an underscore, so each forms the start of a name that needs more text
        /// after it, not a whole name.
        /// </summary>
        public const string ReconcilePrefix = "Reconcile_";
        public const string ReconcileStatusPrefix = "ReconcileStatus_";
        public const string Recalculate = "Tm_Recalculate";

        public const string Delete = "Tm_SWPdelete";
    }
}
