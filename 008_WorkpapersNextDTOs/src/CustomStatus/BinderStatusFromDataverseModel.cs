/*
 * Binder status model extended with a kanban column, a Dataverse id and version, and an inactive
 * state.
 */
using System;

namespace Workpapers.Next.DTOs.CustomStatus
{
    public class BinderStatusFromDataverseModel : BinderStatusModel
    {
        public Guid? KanbanColumnId { get; set; }

        public Guid? DataverseId { get; set; }

        public int DataverseVersion { get; set; }

        public bool Inactive { get; set; }
    }
}
