/*
 * Counts of outstanding and total matters, with the IDs of the assigned users.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class MatterCountDto
    {
        public int Outstanding { get; set; }
        public int Total { get; set; }
        public Guid[] AssignedUserIds { get; set; }
    }
}
