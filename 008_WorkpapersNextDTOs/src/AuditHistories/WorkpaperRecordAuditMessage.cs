namespace Workpapers.Next.DTOs.AuditHistories
{
    /// <summary>
    /// Values may appear in stored audit history, so the numbers must never be reused or changed.
    /// </summary>
    public enum WorkpaperRecordAuditMessage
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
        /// The approval flag for the record was changed.
        /// </summary>
        ModifiedApproval = 50,

        /// <summary>
        /// A value has changed for the record.
        /// </summary>
        ValueChangedAfterApproval = 70,

        /// <summary>
        /// Uses 110 as the other enums do, so a matter deletion is reported with the same code
        /// everywhere.
        /// </summary>
        MatterDeleted = 110,

        /// <summary>
        /// 150 is shared with the worksheet and matter enums for a deleted hyperlink.
        /// </summary>
        HyperlinkDeleted = 150,

        /// <summary>
        /// Hyperlinks were modified.
        /// </summary>
        HyperlinkAdded = 160,

        /// <summary>
        /// Value 200 is used only here among the message enums.
        /// </summary>
        RemovedWorksheet = 200
    }
}
