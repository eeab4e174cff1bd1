/*
 * Carries the flag and notes of the light record, plus the binder and source account they belong
 * to.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderAccountRecordDto : BinderAccountRecordLightDto
    {
        public Guid BinderId { get; set; }

        public Guid SourceAccountId { get; set; }
    }
}
