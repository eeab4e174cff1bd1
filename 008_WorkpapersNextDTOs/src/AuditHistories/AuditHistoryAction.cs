/*
 * Lists the kinds of change an audit history entry records, with display text on two members
 * through DescriptionAttribute.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.AuditHistories
{
    public enum AuditHistoryAction
    {
        Created = 1,
        Updated = 2,
        Deleted = 3,
        Archived = 4,
        Unarchived = 5,
        [Description("Change Status")] ChangeStatus = 6,
        Executed = 7,
        [Description("Changed Assignment")] ChangedAssignment = 8
    }
}
