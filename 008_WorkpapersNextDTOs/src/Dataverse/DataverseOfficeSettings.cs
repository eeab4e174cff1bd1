/*
 * Holds office lock settings: a master lock flag that defaults to false, five field flags that
 * default to true, and an optional default office id.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseOfficeSettings
    {
        public Guid? DefaultOfficeId { get; set; }
        public bool LockOfficesFromCrm { get; set; }
        public bool TradingNameLocked { get; set; } = true;
        public bool AbnLocked { get; set; } = true;
        public bool EmailLocked { get; set; } = true;
        public bool TelephoneLocked { get; set; } = true;
        public bool AddressLocked { get; set; } = true;
    }
}
