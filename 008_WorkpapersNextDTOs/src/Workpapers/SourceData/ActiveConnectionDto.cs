/*
 * Adds connection state (connected, expired and the linked user account name) to SourceTypeDto.
 */
namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class ActiveConnectionDto : SourceTypeDto
    {
        public bool Connected { get; set; }
        public bool Expired { get; set; }
        public string UserAccountName { get; set; }
    }
}
