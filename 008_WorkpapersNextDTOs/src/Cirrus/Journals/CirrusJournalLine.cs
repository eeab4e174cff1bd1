using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    /// <summary>
    /// One line of a journal, posted to a source account.
    /// </summary>
    public class CirrusJournalLine
    {
        public int SortOrder { get; set; }
        public SourceAccountLightDto SourceAccount { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// PM-14730: The Balance of the journal line in their device's local currency.  
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// Quantity is carried apart from Balance.
        /// </summary>
        public decimal Quantity { get; set; }
    }
}
