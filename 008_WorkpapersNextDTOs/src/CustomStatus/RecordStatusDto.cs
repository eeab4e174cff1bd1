using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.CustomStatus
{
    // For status in use, this is the DTO used when returning information about a status
    public class RecordStatusDto : CustomStatusDto
    {
        /// <summary>
        /// Record status returned to callers; its kind is held in RecordStatusType.
        /// </summary>
        public RecordStatusType? RecordStatusType { get; set; }  // only null when the status is being deleted, soon to be a statustype            
    }
}
