/*
 * User profile that extends the central user with firm settings, a security role, the current
 * tenant, the available tenants and the licensed products.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseProfileDto : DataverseCentralUserDto

    {
        public DataverseFirmSettingsDto FirmSettings { get; set; }

        public Enums.SecurityRole Role { get; set; }

        // non-standard
        public DataverseTenantDto CurrentTenant { get; set; }

        public DataverseTenantLightDto[] Tenants { get; set; }

        public DataverseProduct[] Licenses { get; set; }
    }
}
