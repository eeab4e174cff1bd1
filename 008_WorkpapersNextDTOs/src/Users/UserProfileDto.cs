/*
 * The full user view plus firm licences, firm options and a Dataverse profile.
 */
using Workpapers.Next.DTOs.Dataverse;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Firms;

namespace Workpapers.Next.DTOs.Users
{
    public class UserProfileDto: UserDto
    {
        public FirmLicensesDto FirmLicenses { get; set; }

        public FirmOptionsDto FirmOptions { get; set; }

        public DataverseProfileDto Dataverse { get; set; }
    }
}
