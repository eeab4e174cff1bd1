/*
 * Full journal view: the light fields plus an optional start date, export and read-only flags, the
 * exported journal id and the lines.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public class JournalDto : JournalLightDto
    {
        public DateTime? StartDate { get; set; }
        public bool CanExport { get; set; }
        public bool IsReadonly { get; set; }
        public Guid? ExportedJournalId { get; set; }
        public List<JournalLineDto> JournalLines { get; set; }
    }
}
