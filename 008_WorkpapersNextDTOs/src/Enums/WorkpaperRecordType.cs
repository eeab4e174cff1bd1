/*
 * Worksheet or standalone record; Standalone is 10 and Worksheet the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperRecordType
    {
        Worksheet = 0,
        Standalone = 10
    }
}
