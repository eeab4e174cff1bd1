/*
 * The create input adds the firm id and a flag for requesting an identity account to the security
 * model.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Firms;
using System;

namespace Workpapers.Next.DTOs.Users
{
    public class UserCreateModel: UserSecurityModel
    {
        public bool RequestIdentityAccount { get; set; }
        public Guid FirmId { get; set; }
    }
}
