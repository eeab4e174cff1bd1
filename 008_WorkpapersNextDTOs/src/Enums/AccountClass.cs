/*
 * Marks an account as a header or a child, stored as one byte.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum AccountClass : byte
    {
        Header = 0,
        Child = 1
    }
}
