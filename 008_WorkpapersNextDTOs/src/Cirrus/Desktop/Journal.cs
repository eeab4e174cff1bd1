/*
 * Journal reference: its number, held as text, and its memo.
 */
namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class Journal
    {
        public string JournalNo { get; set; }
        public string Memo { get; set; }
    }
}
