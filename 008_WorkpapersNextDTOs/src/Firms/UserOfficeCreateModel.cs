/*
 * Links a user to an office: the update part sets the role and the partner and manager flags, and
 * creation adds the user and office ids.
 */
namespace Workpapers.Next.DTOs.Firms
{
    public class UserOfficeCreateModel : UserOfficeUpdateModel
    {
        public Guid UserId { get; set; }
        public Guid OfficeId { get; set; }
    }

    public class UserOfficeUpdateModel
    {
        public UserOfficeRoleDto Role { get; set; }
        public bool IsPartner { get; set; }
        public bool IsManager { get; set; }
    }
}
