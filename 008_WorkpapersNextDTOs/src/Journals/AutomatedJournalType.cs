/*
 * Kinds of automated journal numbered from 1, each with a full display name through
 * DescriptionAttribute; zero names no member.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Journals
{
    public enum AutomatedJournalType
    {
        [Description("Automated Distribution Journal")]
        Distribution = 1,

        [Description("Automated Depreciation Journal")]
        Depreciation = 2,

        [Description("Primary Production Journal")]
        PrimaryProduction = 3
    }
}
