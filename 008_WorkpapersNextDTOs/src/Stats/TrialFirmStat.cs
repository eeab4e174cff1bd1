/*
 * Lists a trial firm by CrmId, Guid and name, with an optional expiry date.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class TrialFirmStat
    {
        public string CrmId { get; set; }

        public Guid FirmId { get; set; }

        public string FirmName { get; set; }

        public DateTime? ExpiryDate { get; set; }
    }
}
