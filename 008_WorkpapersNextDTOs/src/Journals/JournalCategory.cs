/*
 * Journal categories numbered 1 to 5; zero, the default, names none.
 */
namespace Workpapers.Next.DTOs.Journals
{
    public enum JournalCategory
    {
        Imported = 1,

        NotExporting = 2,

        PendingExport = 3,

        Exported = 4,

        Balancing = 5
    }
}
