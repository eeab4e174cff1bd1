/*
 * Read or write access, with Read as the zero default value.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum AccessPermission
    {
        Read = 0,
        Write = 1
    }
}
