/*
 * Balancing journal input: the binder, an optional date, the journal ids, and whether to export
 * the result to the source system.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public class BalancingJournalParameters
    {
        public Guid BinderId { get; set; }
        public bool ExportToSourceSystem { get; set; }
        public DateTime? Date { get; set; }
        public List<Guid> JournalIds { get; set; }
    }
}
