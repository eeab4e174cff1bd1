using Workpapers.Next.DTOs.Workpapers.Matters;

namespace Workpapers.Next.DTOs.CustomStatus
{
    // For model coming in from client
    public class MatterStatusModel : CustomStatusModel
    {
        /// <summary>
        /// Matter status kind sent in from the client.
        /// </summary>
        public MatterStatusType? SystemStatus { get; set; }
    }
}
