/*
 * Carries a firm's core licensing data as flat fields. These are its name, CRM id, expiry and
 * trial state for each product version, license flags, inactive state and jurisdictions. Both
 * expiry dates are nullable.
 */
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.DTOs.Firms
{
    public class FirmDataverseCoreUpdateModel
    {
        public string Name { get; set; }
        public string CrmId { get; set; }
        public DateTime? ExpiryV2 { get; set; }
        public DateTime? ExpiryV3 { get; set; }
        public bool IsTrialV2 { get; set; }
        public bool IsTrialV3 { get; set; }
        public bool Inactive { get; set; }
        public bool HasWorkpapers2License { get; set; }
        public bool HasWorkpapers3License { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }
}
