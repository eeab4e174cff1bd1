/*
 * Describes one matter carried over in a roll-over: its title, description, level, sort order,
 * range and type, plus its own id and optional links to a workpaper record, a worksheet, a parent
 * matter and an assigned user.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.RollOver
{
    public class RollOverMatterModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public int Level { get; set; }

        public int SortOrder { get; set; }

        public string Range { get; set; }

        public MatterType Type { get; set; }

        public Guid MatterId { get; set; }

        public Guid? WorkpaperRecordId { get; set; }

        public Guid? WorksheetId { get; set; }

        public Guid? ParentMatterId { get; set; }

        public Guid? AssignedToUserId { get; set; }

        public bool IsGroup { get; set; }

        public bool RequiresApproverToResolve { get; set; }
    }
}
