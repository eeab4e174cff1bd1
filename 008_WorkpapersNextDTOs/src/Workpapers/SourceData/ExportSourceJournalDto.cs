using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Journal covering a date range; each line holds one account's amount.
    /// </summary>
    public class ExportSourceJournalDto
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<ExportSourceJournalLineDto> Lines { get; set; }
    }

    /// <summary>
    /// A line may refer to an account that already exists in the source system or to one that does
    /// not exist yet.
    /// </summary>
    public class ExportSourceJournalLineDto
    {
        public bool IsSwinging { get; set; }
        public Guid? SourceAccountId { get; set; }
        public Classification Classification { get; set; }
        public string SourceSystemAccountId { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public decimal Balance { get; set; }

        /// <summary>
        /// Gets or sets an optional memo/description.
        /// If the source system does not support having a memo on a journal without a DocNumber/Reference Number, the memo can be set, and will be pasted in to the memo field of the journal without a reference number.
        /// </summary>
        public string Memo { get; set; }
        
        /// <summary>
        /// A line with no source system id refers to an account that the export has to create.
        /// </summary>
        public bool IsNew => SourceSystemAccountId == null;
    }

    /// <summary>
    /// Write model: only an end date, and one memo for the whole journal.
    /// </summary>
    public class ExportSourceJournalModel
    {
        public string Memo { get; set; }
        public DateTime EndDate { get; set; }
        public List<ExportSourceJournalLineModel> Lines { get; set; }
    }

    public class ExportSourceJournalLineModel
    {
        public string SourceSystemAccountId { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public Classification Classification { get; set; }
        public decimal Balance { get; set; }
        public string Memo { get; set; }
    }
}
