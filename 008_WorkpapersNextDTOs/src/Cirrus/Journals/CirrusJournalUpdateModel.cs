using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Journals;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    /// <summary>
    /// Journal fields a client may change; JournalLines replaces the lines sent.
    /// </summary>
    public class CirrusJournalUpdateModel
    {
        /// <summary>
        /// Nullable here; the create model hides it with a required JournalType of its own.
        /// </summary>
        public JournalType? JournalType { get; set; }

        /// <summary>
        ///  Used in the desktop exports  
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// For Automated Consol Journals, the posting start date
        /// </summary>
        public DateTime? StartDate { get; set; }

        public string JournalNo { get; set; }

        public string Memo { get; set; }

        public bool IsExportable { get; set; }

        /// <summary>
        /// Each line carries its account, memo, balance and quantity.
        /// </summary>
        public List<CirrusJournalLineCreateModel> JournalLines { get; set; }
    }
}
