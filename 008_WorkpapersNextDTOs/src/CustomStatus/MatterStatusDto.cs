using Workpapers.Next.DTOs.Workpapers.Matters;

namespace Workpapers.Next.DTOs.CustomStatus
{
    /// <summary>
    /// Matter status returned to callers.
    /// </summary>
    public class MatterStatusDto : CustomStatusDto
    {
        public MatterStatusType? SystemStatus { get; set; }  // only null when the status is being deleted, soon to be a statustype
    }
}
