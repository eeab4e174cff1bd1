/*
 * Holds a journal's number, stored as a string, and its memo.
 */
namespace Workpapers.Next.DTOs.Melrivex
{
	public class Journal
	{
		public string JournalNo { get; set; }
		public string Memo { get; set; }
	}
}
