/*
 * Journal creation input: the update fields plus the binder, optional column data id, journal type
 * and automated type.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Workpapers.Next.DTOs.AuditHistories;

namespace Workpapers.Next.DTOs.Journals
{
    public class JournalCreateModel : JournalUpdateModel
    {
        public Guid BinderId { get; set; }
        public Guid? BinderColumnDataId { get; set; }
        public JournalType JournalType { get; set; }
        public AutomatedJournalType? AutomatedJournalType { get; set; }
        /// <summary>
        /// NotMapped keeps this message out of the Entity Framework mapping.
        /// </summary>
        [NotMapped] public JournalAuditMessage? CreateMessage { get; set; }
    }
}
