/*
 * Pairs a binder with a full status object and an optional user id.
 */
using System;
using Workpapers.Next.DTOs.CustomStatus;

namespace Workpapers.Next.DTOs.StatusChanges
{
    public class BinderStatusChangeModel
    {
        public Guid BinderId { get; set; }

        public Guid? UserId { get; set; }

        public BinderStatusDto Status { get; set; }
    }
}
