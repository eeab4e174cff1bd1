/*
 * Tenant identity: id, name, an optional CrmGuid and a text CrmId.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseTenantLightDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        // Non-standard
        public Guid? CrmGuid { get; set; }

        public string CrmId { get; set; }
    }
}
