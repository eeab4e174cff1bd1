/*
 * Normal or read-only record mode stored in a byte, with Normal as default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperRecordMode : byte
    {
        Normal = 0,
        Readonly = 1
    }
}
