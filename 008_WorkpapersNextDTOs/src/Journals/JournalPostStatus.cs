/*
 * Posting outcome of a journal, from 1; the default zero names none.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public enum JournalPostStatus
    {
        Posted = 1,

        Draft = 2,

        Error = 3
    }
}
