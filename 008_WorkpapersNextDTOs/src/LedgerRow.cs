using System;

namespace Workpapers.Next.DTOs
{
	/// <summary>
	/// Sign of Balance decides the column.
	/// </summary>
	public class LedgerRow
	{
		/// <summary>
		/// The account code (with sub code) the row belongs to, set only when a ledger spans several
		/// sub-accounts; the ledger view groups by it.
		/// </summary>
		public string Account { get; set; }
		public DateTime Date { get; set; }
		public string TransactionId { get; set; }
		public string Description { get; set; }
		public string JournalUrl { get; set; }
		public decimal Quantity { get; set; }
		public decimal Balance { get; set; }
		/// <summary>
		/// Positive balance goes to Debit, e.g. 50 gives Debit 50 and Credit null; zero gives both
		/// null.
		/// </summary>
		public decimal? Debit => Balance > 0 ? (decimal?)Balance : null;
		/// <summary>
		/// Negative balance goes to Credit as a positive amount, e.g. -30 gives Credit 30.
		/// </summary>
		public decimal? Credit => Balance < 0 ? (decimal?)-Balance : null;
	}
}
