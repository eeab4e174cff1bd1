/*
 * An older user view, marked Obsolete, that adds manager and partner flags.
 */
using System;

namespace Workpapers.Next.DTOs.Users
{
    [Obsolete("Version 2")]
    public class UserV2Dto: UserLightDto
    {
        public bool IsManager { get; set; }

        public bool IsPartner { get; set; }
    }
}
