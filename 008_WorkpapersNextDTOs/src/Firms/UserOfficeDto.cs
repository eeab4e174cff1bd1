/*
 * Describes a user's membership of an office, carrying both ids and lightweight user and office
 * objects along with the role and the partner and manager flags.
 */
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Firms
{
    public class UserOfficeDto
    {
        public int Id { get; set; }

        public Guid UserId { get; set; }
        public UserUltraLightDto User { get; set; }

        public Guid OfficeId { get; set; }
        public OfficeLightDto Office { get; set; }
        
        public UserOfficeRoleDto Role { get; set; }
        public bool IsPartner { get; set; }
        public bool IsManager { get; set; }
    }
}
