/*
 * Holds the firm fields a user can edit: name, jurisdictions, address and an options block. The
 * options block holds the display flags, the add-in install flag, the lead schedule choice, binder
 * checkout and LockCompleted.
 */
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.DTOs.Firms
{
    public class FirmUpdateModel
    {
        public string FirmName { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
        public AddressDto Address { get; set; }
        public FirmOptionsModel Options { get; set; }
    }

    public class FirmOptionsModel
    {
        public bool OpenAtHomeOrIndex { get; set; }
        public bool HideDashboard { get; set; }
        public bool HideAddinInstall { get; set; }
        public LeadScheduleOption UseLeadSchedules { get; set; }
        
        public bool AllowBinderCheckout { get; set; }
        public bool LockCompleted { get; set; }
    }
}
