namespace Workpapers.Next.DTOs.Journals
{
    /// <summary>
    /// One line of a journal create or update request.
    /// </summary>
    public class JournalLineCreateModel
    {
        public MappingSourceAccountModel AccountModel { get; set; }

        public string Memo { get; set; }
        public decimal? Balance { get; set; }
        public decimal? Quantity { get; set; }

        /// <summary>
        /// This is used to keep track of index of JournalLines before sorting.
        /// This is used to find parent journalLine for JournalLines that get edited or deleted.
        /// Only for internal use.
        /// </summary>
        public int? OriginalRowIndex { get; set; }

        /// <summary>
        /// A line counts as having a balance if either the amount or the quantity is nonzero; when
        /// both are null or zero it is false.
        /// </summary>
        public bool HasBalance =>
            (Balance.HasValue && Balance.Value != 0) ||
            (Quantity.HasValue && Quantity.Value != 0);

        /// <summary>
        /// MemberwiseClone copies fields, so the copy and the original share the same AccountModel
        /// instance.
        /// </summary>
        public JournalLineCreateModel ShallowCopy()
        {
            return (JournalLineCreateModel)MemberwiseClone();
        }
    }
}
