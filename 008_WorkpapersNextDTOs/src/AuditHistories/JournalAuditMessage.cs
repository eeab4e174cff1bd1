namespace Workpapers.Next.DTOs.AuditHistories
{
    /// <summary>
    /// Constant values that identify audit history messages.
    /// </summary>
    /// <remarks>
    /// These messages may appear in the database, so they cannot be changed. Any new messages must use new values.
    /// </remarks>
    public enum JournalAuditMessage
    {
        Created = 10,
        /// <summary>
        /// Creation sources are numbered 11 and 12, next to Created at 10, so each stays in the
        /// same band.
        /// </summary>
        CreatedViaExcel = 11,
        CreatedViaApiImport = 12,
        Updated = 20,
        /// <summary>
        /// Unexported at 241 pairs with Exported at 240, in the same way as 280 and 281.
        /// </summary>
        Exported = 240,
        Unexported = 241,
        Archived = 280,
        Unarchived = 281,
        /// <summary>
        /// Value 290 is placed above every other message number used in these enums.
        /// </summary>
        CommencedAuditHistory = 290
    }
}
