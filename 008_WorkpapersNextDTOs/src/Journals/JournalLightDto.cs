/*
 * Journal views in two tiers. The ultra-light tier carries identity, binder, type, date and
 * number. The light tier adds column data id, category, memo, balance, the export and archive
 * flags, and the source system's journal id.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public class JournalUltraLightDto
    {
        public Guid Id { get; set; }
        public Guid BinderId { get; set; }
        public JournalType JournalType { get; set; }
        public DateTime Date { get; set; }
        public string JournalNo { get; set; }
    }

    public class JournalLightDto : JournalUltraLightDto
    {
        public Guid BinderColumnDataId { get; set; }
        public JournalCategory JournalCategory { get; set; }
        public string Memo { get; set; }
        public decimal? Balance { get; set; }
        public bool IsExportable { get; set; }
        public bool Archived { get; set; }

        public string SourceJournalId { get; set; }
    }
}
