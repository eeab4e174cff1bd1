/*
 * Full user view that adds invite state, offices and the firm to the light user.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Firms;

namespace Workpapers.Next.DTOs.Users
{
    public class UserDto: UserLightDto
    {
        /// <summary>
        /// Takes the first letter of each name that is not empty. A given name starting with A and
        /// a null surname give "A". If both are empty, the result is an empty string.
        /// </summary>
        public string Initials => (string.IsNullOrEmpty(GivenName) ? string.Empty : GivenName[0].ToString()) + (string.IsNullOrEmpty(Surname) ? string.Empty: Surname[0].ToString());

        public bool InvitePending { get; set; }

        public bool InviteExpired { get; set; }

        public List<UserOfficeDto> Offices { get; set; }

        public FirmDto Firm { get; set; }
    }
}
