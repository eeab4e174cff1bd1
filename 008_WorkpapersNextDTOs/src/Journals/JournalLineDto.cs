/*
 * One journal line as returned: its sort position, source account, memo, optional balance and
 * quantity, and the column data it belongs to.
 */
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Journals
{
    public class JournalLineDto
    {
        public int SortOrder { get; set; }
        public SourceAccountUltraLightDto SourceAccount { get; set; }
        public string Memo { get; set; }
        public decimal? Balance { get; set; }
        public decimal? Quantity { get; set; }

        public Guid BinderColumnDataId { get; set; }
    }
}
