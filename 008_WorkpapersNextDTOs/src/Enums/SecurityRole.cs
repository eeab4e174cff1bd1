/*
 * User, Admin and Owner as 0 to 2; User is the default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum SecurityRole
    {
        User = 0,
        Admin = 1,
        Owner = 2
    }
}
