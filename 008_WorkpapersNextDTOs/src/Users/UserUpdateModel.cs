/*
 * Editable name, email and code of a user. The security and create models extend this.
 */
namespace Workpapers.Next.DTOs.Users
{
    public class UserUpdateModel
    {
        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        public string Code { get; set; }
    }
}
