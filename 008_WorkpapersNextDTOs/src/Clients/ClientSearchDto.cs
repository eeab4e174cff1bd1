/*
 * Client search result row with code, legal name, office name and id, and inactive state; the
 * office id is held as text.
 */
using System;

namespace Workpapers.Next.DTOs.Clients
{
    public class ClientSearchDto {
        public Guid Id { get; set; }

        public string Code { get; set; }
        public string LegalName { get; set; }
        public string OfficeName { get; set; }
        public string OfficeId { get; set; }
        public bool Inactive { get; set; }
       
    }
}
