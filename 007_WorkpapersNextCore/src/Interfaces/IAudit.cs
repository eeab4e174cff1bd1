/*
 * Audit fields for a record: a row version, plus the creation and last-change times and users.
 */
using System;

namespace Workpapers.Next.Core.Interfaces
{
    public interface IAudit
    {
        int RowVersion { get; set; }
        DateTime CreatedDate { get; set; }
        DateTime ModifiedDate { get; set; }
        string CreatedBy { get; set; }
        string ModifiedBy { get; set; }
    }
}
