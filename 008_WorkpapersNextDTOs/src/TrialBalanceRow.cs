/*
 * Implements ITrialBalanceRow with settable properties, so rows can be filled in and then handed
 * on as the read-only interface.
 */
namespace Workpapers.Next.DTOs
{
	public class TrialBalanceRow : ITrialBalanceRow
	{
		public string Id { get; set; }
		public int SortOrder { get; set; }
		public int Level { get; set; }
		public string Format { get; set; }
		public string Section { get; set; }
		public string AccountName { get; set; }
		public decimal CurrentBalance { get; set; }
		public decimal ComparativeBalance { get; set; }
		public string Commands { get; set; }
	}
}
