/*
 * Describes a firm at several levels of detail through inheritance. FirmLightDto holds identity,
 * the inactive flag and jurisdictions. FirmDto adds the address, trial, expiry, licence and
 * display settings. FirmWithSubscriptionsDto adds the firm's subscriptions, and FirmWithStatsDto
 * adds user and connection counts on top of those. FirmLightWithSubscriptionsDto branches
 * separately off the light form, and FirmOptionsV2Dto stands alone, keyed by firm id.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Firms;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs
{
    public class FirmDto : FirmLightDto
    {
        public AddressDto Address { get; set; }
        [Obsolete("Since add-in 2.2.1.x this is no longer used, it is available to all firms")]
        public bool AutoInsertFeature { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsTrialV2 { get; set; }
        public bool IsTrialV3 { get; set; }
        /// <summary>
        /// Both expiry dates are nullable, so a firm can hold no expiry for the V2 side, the V3
        /// side or either.
        /// </summary>
        public DateTime? ExpiryV2 { get; set; }
        public DateTime? ExpiryV3 { get; set; }
        public bool HasWorkpapers2License { get; set; }
        public bool HasWorkpapers3License { get; set; }
        public bool OpenAtHomeOrIndex { get; set; }
        public bool HideDashboard { get; set; }
        public bool HideAddinInstall { get; set; }
        public LeadScheduleOption UseLeadSchedules { get; set; }
        public bool AllowBinderCheckout { get; set; }
        /// <summary>
        /// Nullable, so a firm may carry no tolerance value of its own.
        /// </summary>
        public decimal? Tolerance { get; set; }
        public bool LockCompleted { get; set; }
        /// <summary>
        /// Optional link to a matching rule set; null means none is attached.
        /// </summary>
        public Guid? MatchingRuleSetId { get; set; }
    }

    public class FirmLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CrmId { get; set; }
        public Guid DataverseId { get; set; }
        public bool Inactive { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }

    /// <summary>
    /// Repeats FirmDto's two licence flags without its other settings, and exposes the
    /// subscriptions under the name Features rather than Subscriptions.
    /// </summary>
    public class FirmLightWithSubscriptionsDto : FirmLightDto
    {
        public bool HasWorkpapers2License { get; set; }
        public bool HasWorkpapers3License { get; set; }
        public IEnumerable<SubscriptionDto> Features { get; set; }
    }

    [Obsolete("V2")]
    public class FirmOptionsV2Dto
    {
        public Guid FirmId { get; set; }
        public bool OptionOpenAtHomeOrIndex { get; set; }
        [Obsolete("Since add-in 2.2.1.x this is no longer used, it is available to all firms")]
        public bool AutoInsertFeature { get; set; }

        /// <summary>
        /// The property has only a getter initialised to true, so it is true on every instance and
        /// deserialisation cannot change it.
        /// </summary>
        [Obsolete(
            "Old versions of the Workpapers Addin from 2.2.0.53 down look at this attribute, it is now automatically set to true")]
        public bool CanAccessXPA { get; } = true;
    }

    /// <summary>
    /// Inherits the full firm and its subscriptions, and keeps licensed and active counts
    /// separately for V2 users, V3 users and connections.
    /// </summary>
    public class FirmWithStatsDto : FirmWithSubscriptionsDto
    {
        public int NoOfLicensedUsersV2 { get; set; }
        public int NoOfActiveUsersV2 { get; set; }
        public int NoOfLicensedUsersV3 { get; set; }
        public int NoOfActiveUsersV3 { get; set; }
        public int NoOfLicensedConnections { get; set; }
        public int NoOfActiveConnections { get; set; }
    }

    /// <summary>
    /// A full firm plus its subscriptions, each of which can carry its product set, wholesaler and
    /// starter pack.
    /// </summary>
    public class FirmWithSubscriptionsDto : FirmDto
    {
        public IEnumerable<SubscriptionDto> Subscriptions { get; set; }
    }
}
