using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    /// <summary>
    /// A filter for the automation rules added to a WorkpaperRecordTemplate in the context of a Binder Type
    /// Having multiple filters for a single rule allow to create condition sets that are connected by an OR.
    /// </summary>
    public class BinderRecordTemplateFindFilterModel
    {
        /// <summary>
        /// Null Id marks a new filter to insert; a set Id targets the one already stored.
        /// </summary>
        public Guid? Id { get; set; }

        public MatchMode Mode { get; set; }

        public MatchType? Type { get; set; }

        public string Find { get; set; }

        public bool FindCaseSensitive { get; set; }

        /// <summary>
        /// The account type is sent by int id, matching AccountTypeIds on the template model.
        /// </summary>
        public int? FindAccountTypeId { get; set; }

        public Classification? Classification { get; set; }

        public bool IncludeHeaders { get; set; }
    }
}
