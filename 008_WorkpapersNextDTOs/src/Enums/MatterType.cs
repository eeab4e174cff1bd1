/*
 * Matter kinds, each given a spaced display label through DescriptionAttribute, such as Client
 * Query.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum MatterType
    {
        [Description("Checklist Item")] ChecklistItem = 0,
        [Description("Client Query")] ClientQuery = 1,
        [Description("Internal Note")] InternalNote = 2
    }
}
