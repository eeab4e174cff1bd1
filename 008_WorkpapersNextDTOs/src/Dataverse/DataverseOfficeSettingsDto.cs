/*
 * Holds office settings: an optional default office id, a master lock flag and per-field lock
 * flags, all false by default.
 */
using System;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseOfficeSettingsDto
    {
        public Guid? DefaultOfficeId { get; set; }

        public bool LockOfficesFromCrm { get; set; }

        public bool TradingNameLocked { get; set; }

        public bool AbnLocked { get; set; }

        public bool EmailLocked { get; set; }

        public bool TelephoneLocked { get; set; }

        public bool AddressLocked { get; set; }
    }
}
