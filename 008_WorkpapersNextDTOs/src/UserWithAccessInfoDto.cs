/*
 * Extends the light user with super-user, firm-active and licence flags, the firm's
 * FirmDataverseId, and optional trial-expiry dates for V2 and V3.
 */
using System;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs
{
    public class UserWithAccessInfoDto : UserLightDto
    {
        public bool IsSuperUser { get; set; }
        public bool IsFirmActive { get; set; }
        public bool IsLicensed { get; set; }
        public Guid? FirmDataverseId { get; set; }
        public DateTime? ExpiredTrialUserV2 { get; set; }
        public DateTime? ExpiredTrialUserV3 { get; set; }
    }
}
