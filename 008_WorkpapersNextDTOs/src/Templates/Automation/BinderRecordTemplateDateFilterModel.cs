using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    /// <summary>
    /// A filter for the automation rules added to a WorkpaperRecordTemplate in the context of a Binder Type
    /// Having multiple filters for a single rule allow to create condition sets that are connected by an OR.
    /// </summary>
    public class BinderRecordTemplateDateFilterModel
    {
        /// <summary>
        /// Null Id marks a new filter; a set Id updates the one already stored.
        /// </summary>
        public Guid? Id { get; set; }

        public IncludePeriod IncludePeriod { get; set; }

        /// <summary>
        /// Open-ended ranges are allowed, since either date may be null.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
