using Workpapers.Next.DTOs.Journals;
using System;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    /// <summary>
    /// Journal sent in from the client to create it in a dataset.
    /// </summary>
    public class CirrusJournalCreateModel : CirrusJournalUpdateModel
    {
        // Can set on a create for Automated journals
        public Guid DatasetId { get; set; }

        /// <summary>
        /// Declared with new meaning; binding on this type sets this property, not the nullable
        /// base one.
        /// </summary>
        public JournalType JournalType { get; set; }

        public AutomatedJournalType? AutomatedJournalType { get; set; }
    }
}
