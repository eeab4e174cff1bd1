using Workpapers.Next.DTOs.Binders;

namespace Workpapers.Next.DTOs.Clients
{
    /// <summary>
    /// Client in its smallest shape together with its binders.
    /// </summary>
    public class ClientWithBindersDto : ClientUltraLightDto
    {
        /// <summary>
        /// If initiated via client endpoint, all binders for client.
        /// </summary>
        public BinderListItemClientDto[] Binders { get; set; }
    }
}
