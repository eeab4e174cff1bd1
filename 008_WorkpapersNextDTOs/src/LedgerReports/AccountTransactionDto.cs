/*
 * Holds one journal line for a ledger transaction report: its account, dates, journal identity,
 * memos, amounts and transaction details. Only ToString and the computed HasBalance contain logic;
 * every other member is a settable property.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Journals;

namespace Workpapers.Next.DTOs.LedgerReports
{
    public class AccountTransactionDto
    {
        public long JournalLineId { get; set; }

        public SourceAccountForReportDto SourceAccount { get; set; }

        public DateTime Date { get; set; }

        public DateTime? StartDate { get; set; }

        public JournalType? JournalType { get; set; }

        public string JournalNo { get; set; }

        public Guid? JournalId { get; set; }

        public string SourceJournalId { get; set; }

        public string JournalMemo { get; set; }

        public string JournalUrl { get; set; }

        public string Memo { get; set; }

        public decimal Balance { get; set; }

        /// <summary>
        /// NotMapped stops Entity Framework from mapping this to a column, so a query never fills
        /// it; it holds whatever value is set after loading.
        /// </summary>
        [NotMapped]
        public decimal RunningBalance { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// True when either amount is non-zero, so a Balance of 0 with a Quantity of 3 still counts
        /// as having a balance.
        /// </summary>
        public bool HasBalance => Balance != decimal.Zero || Quantity != decimal.Zero;

        public string DisplayTransactionId { get; set; }

        public string TransactionId { get; set; }

        public TransactionType TransactionType { get; set; }

        public ApiType? ApiType { get; set; }

        public string ContactName { get; set; }

        public decimal? TaxAmount { get; set; }

        public string ForeignCurrency { get; set; }

        /// <summary>
        /// Uses the current culture to write the short date, the journal number, then Balance as
        /// currency.
        /// </summary>
        public override string ToString()
        {
            return $"{Date:d} {JournalNo} {Balance:C}";
        }
    }
}
