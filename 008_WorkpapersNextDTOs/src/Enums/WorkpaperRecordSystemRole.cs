/*
 * System roles for a record, from 1; zero, the default, names none.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperRecordSystemRole : byte
    {
        DefaultLedgerWorkpaper = 1,
        WorkpaperItemsListing = 2
    }
}
