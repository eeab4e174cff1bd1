/*
 * Ranks a user by count within a firm. FullName joins GivenName and Surname with a space, so a
 * null Surname still leaves a trailing space.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class TopUserStat
    {
        public Guid? UserId { get; set; }

        public string FullName => GivenName + " " + Surname;

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        public Guid FirmId { get; set; }

        public string FirmName { get; set; }

        public int Count { get; set; }
    }
}
