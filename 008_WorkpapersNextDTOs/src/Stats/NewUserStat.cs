/*
 * Lists a newly created user by name, email and creation date, together with the user's firm.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class NewUserStat
    {
        public string GivenName { get; set; }

        public string Surname { get; set; }

        public Guid FirmId { get; set; }

        public string FirmName { get; set; }

        public string Email { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
