/*
 * Defined names for the ledger report fields, each written as "Tx_LedgerReport." followed by a
 * field name.
 */
namespace Workpapers.Next.Common.Constants.NamedRanges
{
    public static class TaxonomyNamedRanges
    {
        /// <summary>
        /// SourceAccountId is the only singular value; the other seven end in a plural, such as
        /// "AccountNos".
        /// </summary>
        public const string SourceAccountId = "Tx_LedgerReport.SourceAccountId";
        public const string AccountNo = "Tx_LedgerReport.AccountNos";
        public const string AccountName = "Tx_LedgerReport.AccountNames";
        public const string TaxonomyId = "Tx_LedgerReport.TaxonomyIDs";
        public const string TaxonomyName = "Tx_LedgerReport.TaxonomyNames";
        public const string PrimaryProduction = "Tx_LedgerReport.PPs";
        public const string NonDeductible = "Tx_LedgerReport.NonDeductibles";
        public const string Balance = "Tx_LedgerReport.TaxonomyBalances";
    }
}
