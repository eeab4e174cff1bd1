/*
 * Summary rows for a group and for the clients listed with it.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Clients
{
    public class ClientSummaryDto
    {
        public ClientSummaryRowDto Group { get; set; }

        public List<ClientSummaryRowDto> Clients { get; set; }
    }
}
