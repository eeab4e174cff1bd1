using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.CustomStatus
{
    // For model coming in from client
    public class BinderStatusModel : CustomStatusModel
    {
        public SystemBinderStatus? SystemStatus { get; set; }

        public bool Archived { get; set; }
    }
}
