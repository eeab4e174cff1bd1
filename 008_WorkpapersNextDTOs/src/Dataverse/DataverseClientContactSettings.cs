/*
 * Holds per-field lock flags for client and contact data, plus one master lock flag, as a plain
 * settings object that DataverseFirmSettings holds. Every per-field flag starts true, so a new
 * instance has every field locked while the master flag starts false.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseClientContactSettings
    {
        /// <summary>
        /// This is the only flag without an initializer, so it defaults to false, unlike each of
        /// the twenty-two field flags below.
        /// </summary>
        public bool LockClientsAndContactsFromCrm { get; set; }
        public bool OfficeLocked { get; set; } = true;
        public bool EntityTypeLocked { get; set; } = true;
        public bool TitleLocked { get; set; } = true;
        public bool SalutationLocked { get; set; } = true;
        public bool TradingNameLocked { get; set; } = true;
        public bool EmailLocked { get; set; } = true;
        public bool TelephoneLocked { get; set; } = true;
        public bool MobileLocked { get; set; } = true;
        public bool FaxLocked { get; set; } = true;
        public bool PostalAddressLocked { get; set; } = true;
        public bool ResidentialAddressLocked { get; set; } = true;
        public bool ParentClientLocked { get; set; } = true;
        public bool GroupNameLocked { get; set; } = true;
        public bool AbnLocked { get; set; } = true;
        public bool AcnLocked { get; set; } = true;
        public bool TfnLocked { get; set; } = true;
        public bool PartnerLocked { get; set; } = true;
        public bool ManagerLocked { get; set; } = true;
        public bool RegisteredOfficeLocked { get; set; } = true;
        public bool PrincipalPlaceOfBusinessLocked { get; set; } = true;
        public bool RestrictedLocked { get; set; } = true;
        public bool ClientUsersLocked { get; set; } = true;
    }
}
