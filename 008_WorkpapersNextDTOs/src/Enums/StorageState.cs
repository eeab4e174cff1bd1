/*
 * Storage states CheckedOut, Hyperlink and Documents; CheckedOut is the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum StorageState
    {
        CheckedOut = 0,
        Hyperlink = 1,
        Documents = 2
    }
}
