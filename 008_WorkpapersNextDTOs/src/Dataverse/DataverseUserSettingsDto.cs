/*
 * Three lock flags covering users from CRM, names and user offices.
 */
namespace Workpapers.Next.DTOs.Dataverse  
{
    public class DataverseUserSettingsDto
    {
        public bool LockUsersFromCrm { get; set; }

        public bool NameLocked { get; set; }

        public bool UserOfficesLocked { get; set; }
    }
}
