/*
 * Office roles in Dataverse, with the same names and values as UserOfficeRoleDto.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public enum DataverseOfficeUserRoleDto
    {
        User = 0,
        Admin = 1
    }
}
