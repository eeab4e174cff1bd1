/*
 * Holds journals for an export, grouped by journal type, with each journal's lines, import run and
 * audit history. Presence checks and a date label are computed from the stored fields.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Workpapers.Next.DTOs.Journals;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportJournalGroupDto
    {
        public JournalType JournalType { get; set; }
        public List<ExportJournalDto> Journals { get; set; }
    }

    public class ExportJournalDto
    {
        public Guid Id { get; set; }
        public Guid BinderColumnDataId { get; set; }
        public DateTime Date { get; set; }
        public DateTime? StartDate { get; set; }
        public string JournalNo { get; set; }
        public JournalType JournalType { get; set; }
        public ImportRunDto ImportRun { get; set; }
        public string Memo { get; set; }
        public decimal? Balance { get; set; }
        public List<ExportJournalLineDto> JournalLines { get; set; }
        
        /// <summary>
        /// Marks AuditedEntityId as the foreign key linking these audit entries to the journal when
        /// the type is mapped by Entity Framework.
        /// </summary>
        [ForeignKey("AuditedEntityId")]
        public List<ExportAuditHistoryDto> AuditHistories { get; set; }

        public bool HasImportRun => ImportRun != null;
        public bool HasStartDate => StartDate.HasValue;
        public bool HasJournalNo => !string.IsNullOrWhiteSpace(JournalNo);
        /// <summary>
        /// With a start date, the label is a day/month/year range joined by " - "; otherwise only
        /// Date is shown, in the same format.
        /// </summary>
        public string DisplayName => StartDate.HasValue ? 
            string.Format("{0:dd/MM/yyyy} - {1:dd/MM/yyyy}", StartDate.Value.Date, Date.Date) : Date.ToString("dd/MM/yyyy");
    }
}
