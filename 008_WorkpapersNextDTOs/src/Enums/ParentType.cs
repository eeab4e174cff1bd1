/*
 * Parent kinds stored in a byte, with None as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ParentType : byte
    {
        None = 0,
        Worksheet = 1,
        WorkpaperRecord = 2,
        Matter = 3,
        Message = 4
    }
}
