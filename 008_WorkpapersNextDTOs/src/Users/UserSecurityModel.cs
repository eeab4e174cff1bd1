/*
 * Adds the role, office and team assignments, the inactive flag and the licence flags to the basic
 * update fields. The create model builds on this.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Firms;

namespace Workpapers.Next.DTOs.Users
{
    public class UserSecurityModel: UserUpdateModel
    {
        public SecurityRole Role { get; set; }

        public UserOfficeCreateModel[] UserOffices { get; set; }

        public UserTeamModel[] UserTeams { get; set; }

        public bool Inactive { get; set; }

        public bool IsLicensedV2 { get; set; }

        public bool IsLicensedV3 { get; set; }
    }
}
