using System.ComponentModel;

namespace Workpapers.Next.DTOs.AuditHistories
{
    /// <summary>
    /// Stored audit codes; numbers 50 and 60 mean something different here than they do for
    /// workpaper records.
    /// </summary>
    public enum WorksheetAuditMessage
    {
        /// <summary>
        /// The item was created.
        /// </summary>
        Created = 10,

        /// <summary>
        /// The item was updated.
        /// </summary>
        Updated = 20,

        /// <summary>
        /// The item was deleted.
        /// </summary>
        Deleted = 30,

        /// <summary>
        /// The status of the item was changed.
        /// </summary>
        StatusChanged = 40,

        /// <summary>
        /// The item successfully ran the Execute command.
        /// </summary>
        [Description("Succeeded")] ExecuteSuccess = 50,

        /// <summary>
        /// The item could not run the Execute command.
        /// </summary>
        [Description("Failed")] ExecuteFailure = 60,
        /// <summary>
        /// 100 is used only by worksheets; keep it free in the other enums to avoid clashes.
        /// </summary>
        KeyValueDeleted = 100,

        /// <summary>
        /// Shares code 110 with the other enums for a deleted matter.
        /// </summary>
        MatterDeleted = 110,

        /// <summary>
        /// Shares code 150 with the other enums for a deleted hyperlink.
        /// </summary>
        HyperlinkDeleted = 150,

        /// <summary>
        /// Hyperlinks were modified.
        /// </summary>
        HyperlinkAdded = 160
    }
}
