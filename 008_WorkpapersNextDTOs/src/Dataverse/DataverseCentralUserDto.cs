/*
 * Holds one user's identity id, names, email, status and an optional invite expiry, which is null
 * when the user has no pending invite date.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseCentralUserDto
    {
        public Guid Id { get; set; }

        public string IdentityId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public DateTime? InviteExpiry { get; set; }

        public UserStatus Status { get; set; }
    }
}
