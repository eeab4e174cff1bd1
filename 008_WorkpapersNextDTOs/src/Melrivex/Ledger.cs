/*
 * Holds one ledger line: date, journal, description, classification, account and balance.
 */
using System;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class Ledger
	{
		public DateTime Date { get; set; }
		public Journal Journal { get; set; }
		public string Description { get; set; }
		public string ClassificationId { get; set; }
		/// <summary>
		/// Returns null when AccountNo equals AccountName by ordinal comparison (for example, both
		/// "Cash"); otherwise it returns AccountNo, which may itself be null.
		/// </summary>
		public string DisplayAccountNo => AccountNo == AccountName ? null : AccountNo;
		public string AccountNo { get; set; }
		public string AccountName { get; set; }
		public decimal Balance { get; set; }
	}
}
