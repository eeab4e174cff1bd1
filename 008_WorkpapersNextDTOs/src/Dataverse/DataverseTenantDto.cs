/*
 * Full tenant view that adds subscriptions, a region and jurisdictions to the basic tenant
 * identity.
 */
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseTenantDto : DataverseTenantLightDto
    {
        public List<DataverseSubscriptionDto> Subscriptions { get; set; }
        public RegionDto Region { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }
}
