/*
 * Records one status period for a binder: the status id, the start, an optional end, optional
 * minutes and an optional user id.
 */
using System;
using Workpapers.Next.DTOs.CustomStatus;

namespace Workpapers.Next.DTOs.StatusChanges
{
    public class BinderStatusChangeDto
    {
        public Guid BinderId { get; set; }

        public Guid StatusId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? Minutes { get; set; }

        public Guid? UserId { get; set; }
    }
}
