using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Journals;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    /// <summary>
    /// Journal posted against a dataset, with its lines and export state.
    /// </summary>
    public class CirrusJournal
    {
        public Guid Id { get; set; }

        public Guid DatasetId { get; set; }

        public JournalCategory JournalCategory { get; set; }

        public JournalType JournalType { get; set; }

        /// <summary>
        /// For Automated Consol Journals, the posting start date
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// For Paper Adjustments, the posted date
        /// For Automated Consol Journals, the posting end date
        /// Used in the desktop exports
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Number as shown to users, apart from the Guid Id.
        /// </summary>
        public string JournalNo { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// PM-14730: Balance of the Journal
        /// </summary>
        public decimal Balance { get; set; }

        public bool CanExport { get; set; }

        public bool IsExportable { get; set; }

        public bool IsReadonly { get; set; }

        public bool Archived { get; set; }

        /// <summary>
        /// Null until the journal has been exported.
        /// </summary>
        public Guid? ExportedJournalId { get; set; }

        public List<CirrusJournalLine> JournalLines { get; set; }
    }
}
