/*
 * Usage counted as inserted workpapers or starter downloads; zero is WorkpapersInserted.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum UsageType
    {
        WorkpapersInserted = 0,
        StarterDownloads = 1
    }
}
