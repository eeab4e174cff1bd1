/*
 * Describes one account sent for auto-insert matching: its sort key, section, account number and
 * name.
 */
namespace Workpapers.Next.DTOs.AutoInsert
{
	public class AutoInsertAccountModel
	{
		public string SortId { get; set; }
		public string Section { get; set; }
		public string AccountNo { get; set; }
		public string AccountName { get; set; }
	}
}
