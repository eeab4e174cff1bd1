/*
 * Editable journal fields, including the lines as create models; JournalType is nullable here, so
 * a caller may leave it unset.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public class JournalUpdateModel
    {
        public JournalType? JournalType { get; set; }
        public DateTime Date { get; set; }
        public DateTime? StartDate { get; set; }
        public string JournalNo { get; set; }
        public string Memo { get; set; }
        public bool IsExportable { get; set; }
        public List<JournalLineCreateModel> JournalLines { get; set; }
    }
}
