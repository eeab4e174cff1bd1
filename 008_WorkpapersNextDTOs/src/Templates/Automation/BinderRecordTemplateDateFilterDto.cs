using System;
using System.Text.Json.Serialization;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    /// <summary>
    /// A filter for the automation rules added to a WorkpaperRecordTemplate in the context of a Binder Type
    /// Having multiple filters for a single rule allow to create condition sets that are connected by an OR.
    /// </summary>
    public class BinderRecordTemplateDateFilterDto
    {
        /// <summary>
        /// Data filters carry an id so each one can be matched to its stored row on update.
        /// </summary>
        public Guid Id { get; set; }

        public IncludePeriod IncludePeriod { get; set; }

        /// <summary>
        /// Both dates are nullable, so a range can be left open at either end; the ordering of the
        /// two is never checked here.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
