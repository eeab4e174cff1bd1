/*
 * Holds user lock settings: the master flag defaults to false while both field flags default to
 * true.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseUserSettings
    {
        public bool LockUsersFromCrm { get; set; }
        public bool NameLocked { get; set; } = true;
        public bool UserOfficesLocked { get; set; } = true;
    }
}
