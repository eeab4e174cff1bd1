using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    /// <summary>
    /// A filter for the automation rules added to a WorkpaperRecordTemplate in the context of a Binder Type
    /// Having multiple filters for a single rule allow to create condition sets that are connected by an OR.
    /// </summary>
    public class BinderRecordTemplateFindFilterDto
    {
        /// <summary>
        /// Match filter for source accounts; Find, the account type and Classification are all
        /// optional and combine with Mode.
        /// </summary>
        public Guid Id { get; set; }

        public MatchMode Mode { get; set; }

        public MatchType? Type { get; set; }

        public string Find { get; set; }

        public bool FindCaseSensitive { get; set; }

        /// <summary>
        /// Carries the whole account type for display, while the model carries only its id.
        /// </summary>
        public Workpapers.AccountTypeLightDto FindAccountType { get; set; }

        public Classification? Classification { get; set; }

        public bool IncludeHeaders { get; set; }
    }
}
