/*
 * Bundles firm-wide settings: two flags, nested office, user and client-contact settings, and a
 * list of integration settings.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseFirmSettingsDto
    {
        public bool EnforceOfficeSecurity { get; set; }

        public bool AllowExternalReporting { get; set; }

        public DataverseOfficeSettingsDto OfficeSettings { get; set; } = new DataverseOfficeSettingsDto();
    
        public DataverseUserSettingsDto UserSettings { get; set; } = new DataverseUserSettingsDto();

        public DataverseClientContactSettingsDto ClientAndContactSettings { get; set; } = new DataverseClientContactSettingsDto();

        /// <summary>
        /// Unlike the nested settings above, this list has no initialiser, so it is null until
        /// assigned and readers must check for null.
        /// </summary>
        public List<DataverseIntegrationSettingsDto> IntegrationSettings { get; set; }
    }
}
