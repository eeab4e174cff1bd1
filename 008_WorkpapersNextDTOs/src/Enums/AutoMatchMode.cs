/*
 * Automatic or manual matching stored as a byte, with Auto as the default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum AutoMatchMode : byte
    {
        Auto = 0,
        Manual = 1
    }
}
