/*
 * Defines a light office view with id, name and trading name, and a pairing of such an office with
 * a user's role and partner and manager flags.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseOfficeLightDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string TradingName { get; set; }
    }

    public class DataverseOfficeUserWithOfficeDto
    {
        public DataverseOfficeLightDto Office { get; set; }

        public DataverseOfficeUserRoleDto Role { get; set; }

        public bool IsPartner { get; set; }

        public bool IsManager { get; set; }
    }
}
