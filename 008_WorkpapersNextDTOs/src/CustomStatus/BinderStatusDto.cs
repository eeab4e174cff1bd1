using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.CustomStatus
{
    // For status in use, this is the DTO used when returning information about a status
    public class BinderStatusDto : CustomStatusDto
    {
        /// <summary>
        /// Status returned to callers for binders, with a link to its Dataverse record.
        /// </summary>
        public SystemBinderStatus? SystemStatus { get; set; } // only null when the status is being deleted, soon to be a statustype

        public Guid? DataverseId { get; set; }
    }
}
