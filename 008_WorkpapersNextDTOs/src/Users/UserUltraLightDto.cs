/*
 * Minimal user identity: id, names, email, code and an optional Dataverse id.
 */
using System;

namespace Workpapers.Next.DTOs.Users
{
    public class UserUltraLightDto
    {
        public Guid Id { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Joins the names with one space and no null check, so two null names give a single space.
        /// </summary>
        public string FullName => GivenName + " " + Surname;
        public Guid? DataverseId { get; set; }
        public string Code { get; set; }
    }
}
