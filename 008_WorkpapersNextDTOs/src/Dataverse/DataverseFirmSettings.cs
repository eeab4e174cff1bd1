/*
 * Groups the activation flag with office, user and client-contact settings; the three nested
 * objects stay null until assigned.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseFirmSettings
    {
        public bool IsDataverseActive { get; set; }
        public DataverseOfficeSettings OfficeSettings { get; set; }
        public DataverseUserSettings UserSettings { get; set; }
        public DataverseClientContactSettings ClientAndContactSettings { get; set; }
    }
}
