/*
 * SubscriptionLightDto holds a subscription's foreign ids, quantity, expiry, trial flag and
 * comments. SubscriptionDto adds the product set, wholesaler and starter pack objects behind those
 * ids, and SubscriptionWithFirmDto adds the owning firm.
 */
using System;

namespace Workpapers.Next.DTOs
{
    public class SubscriptionDto : SubscriptionLightDto
    {
        public ProductSetDto ProductSet { get; set; }
        public WholesalerDto Wholesaler { get; set; }
        public StarterPackDto StarterPack { get; set; }
    }

    public class SubscriptionLightDto
    {
        public int Id { get; set; }
        public int ProductSetId { get; set; }
        /// <summary>
        /// Quantity and ExpiryDate are nullable. Expired is a separate stored flag and is not
        /// computed from ExpiryDate here.
        /// </summary>
        public int? Quantity { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool Expired { get; set; }
        public int WholesalerId { get; set; }
        public int StarterPackId { get; set; }
        public bool IsTrial { get; set; }
        public string Comments { get; set; }
    }

    public class SubscriptionWithFirmDto : SubscriptionDto
    {
        public FirmDto Firm { get; set; }
    }
}
