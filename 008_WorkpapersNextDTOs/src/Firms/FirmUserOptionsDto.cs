using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Dataverse;

namespace Workpapers.Next.DTOs.Firms
{
    /// <summary>
    /// The settings returned for a firm: options, licences, Dataverse settings and jurisdictions.
    /// </summary>
    public class FirmSettingsDto
    {
        public FirmOptionsDto Options { get; set; }
        public FirmLicensesDto Licenses { get; set; }
        public DataverseFirmSettingsDto DataverseSettings { get; set; }
        
        public Jurisdiction[] Jurisdictions { get; set; }
    }

    public class FirmLicensesDto
    {
        public bool HasWorkpapers3License { get; set; }
        public bool HasWorkpapers2License { get; set; }
        public bool HasGovLinkLicense { get; set; }
    }

    public class FirmOptionsDto
    {
        public bool LockCompleted { get; set; }
        public bool IsControlledBeta { get; set; }
        public bool HideDashboard { get; set; }
        public bool HideAddinInstall { get; set; }

        /// <summary>
        /// Whether the Firm-Lead Schedule should be displayed to the Standard user
        /// </summary>
        public LeadScheduleOption UseLeadSchedules { get; set; }

        /// <summary>
        /// Whether a Standard User can check-out a Binder from Workpapers V3 or not
        /// </summary>
        public bool AllowBinderCheckout { get; set; }

        /// <summary>
        /// Feature names are matched as strings.
        /// </summary>
        public List<string> EnabledFeatures { get; set; }
    }
}
