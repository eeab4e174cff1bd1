/*
 * Adds the firm, role, inactive flag, licence flags and status to the minimal user.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Firms;
using System;

namespace Workpapers.Next.DTOs.Users
{
    public class UserLightDto : UserUltraLightDto
    {
        public Guid FirmId { get; set; }

        public SecurityRole Role { get; set; }

        public bool Inactive { get; set; }

        public bool IsLicensedV2 { get; set; }

        public bool IsLicensedV3 { get; set; }

        public UserStatus Status { get; set; }

        /// <summary>
        /// Returns FullName, so any string formatting of a user shows the given name and surname
        /// joined by a space.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}
