/*
 * Asks to move a record to Position within a binder, optionally under a given section or source
 * account.
 */
using System;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class WorkpaperRecordSortUpdateModel
    {
        public int Position { get; set; }
        public Guid BinderId { get; set; }
        public Guid? BinderSectionId { get; set; }
        public Guid? SourceAccountId { get; set; }
    }
}
