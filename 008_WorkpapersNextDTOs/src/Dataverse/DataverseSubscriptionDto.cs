/*
 * Product subscription with inactive and trial flags, optional user and usage quantities, and an
 * optional expiry date.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseSubscriptionDto
    {
        public DataverseProduct Product { get; set; }

        public bool Inactive { get; set; }

        public int? UserQuantity { get; set; }

        public int? UsageQuantity { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public bool IsTrial { get; set; }
    }
}
