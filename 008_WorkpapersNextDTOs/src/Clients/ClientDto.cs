using System.Collections.Generic;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Clients
{
    /// <summary>
    /// Full client shape with assigned users, partner, manager, team and addresses.
    /// </summary>
    public class ClientDto : ClientLightDto
    {
        /// <summary>
        /// Users assigned to the client, in their smallest shape.
        /// </summary>
        public List<UserUltraLightDto> Users { get; set; }

        public UserUltraLightDto Partner { get; set; }

        public UserUltraLightDto Manager { get; set; }

        public TeamLightDto Team { get; set; }

        /// <summary>
        /// The address and bank details of the registered office. Not included in general list views.
        /// </summary>
        public AddressDto RegisteredOffice { get; set; }

        /// <summary>
        /// The address and bank details of the principal place of business. Not included in general list views.
        /// </summary>
        public AddressDto PrincipalPlaceOfBusiness { get; set; }
    }
}
