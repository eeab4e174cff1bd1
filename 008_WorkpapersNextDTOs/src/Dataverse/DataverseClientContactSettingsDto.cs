/*
 * Groups lock flags for client and contact settings. One master LockClientsAndContactsFromCrm flag
 * sits beside one Locked flag per client field, covering names, contact numbers, addresses,
 * business and tax numbers, partner, manager, restriction and client users. Every flag is a plain
 * bool that defaults to false, so a new instance has nothing locked.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseClientContactSettingsDto
    {
        /// <summary>
        /// Set independently of the per-field flags below; nothing in this type derives one from
        /// the other.
        /// </summary>
        public bool LockClientsAndContactsFromCrm { get; set; }

        public bool OfficeLocked { get; set; }

        public bool EntityTypeLocked { get; set; }

        public bool TitleLocked { get; set; }

        public bool SalutationLocked { get; set; }

        public bool TradingNameLocked { get; set; }

        public bool EmailLocked { get; set; }

        public bool TelephoneLocked { get; set; }

        public bool MobileLocked { get; set; }

        public bool FaxLocked { get; set; }

        public bool PostalAddressLocked { get; set; }

        public bool ResidentialAddressLocked { get; set; }

        public bool ParentClientLocked { get; set; }

        public bool GroupNameLocked { get; set; }

        public bool BusinessNumberLocked { get; set; }

        public bool BusinessNumberBranchLocked { get; set; }

        public bool IncorporationNumberLocked { get; set; }

        public bool TaxNumberLocked { get; set; }

        public bool PartnerLocked { get; set; }

        public bool ManagerLocked { get; set; }
        
        public bool RegisteredOfficeLocked { get; set; }
        
        public bool PrincipalPlaceOfBusinessLocked { get; set; }

        public bool RestrictedLocked { get; set; }

        public bool ClientUsersLocked { get; set; }
    }
}
