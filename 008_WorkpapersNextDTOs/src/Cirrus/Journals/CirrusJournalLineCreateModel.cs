using System;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    /// <summary>
    /// Journal line sent in from the client when creating or updating a journal.
    /// </summary>
    public class CirrusJournalLineCreateModel
    {
        public CirrusSourceAccountInJournalModel SourceAccount { get; set; }
        public Guid? DivisionId { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// The Balance of the journal line in their device's local currency
        /// </summary>
        public decimal Balance { get; set; }
        public decimal Quantity { get; set; }

        /// <summary>
        /// False only when both Balance and Quantity are zero; a quantity-only line still counts as
        /// having a balance.
        /// </summary>
        public bool HasBalance => Balance != decimal.Zero || Quantity != decimal.Zero;

    }
}
