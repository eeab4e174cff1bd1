/*
 * Office roles User and Admin, with the same values as DataverseOfficeUserRoleDto.
 */
namespace Workpapers.Next.DTOs.Firms
{
    public enum UserOfficeRoleDto
    {
        User = 0,
        Admin = 1
    }
}
