/*
 * Enums for how and from where an auto-insert happens, plus a group that holds its records and
 * uses BelongsToGroup to decide which records it takes.
 */
using System.Collections.Generic;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public enum AutoInsertMode
    {
        CopySheetFromPriorYear,
        InsertSheetFromTemplate,
        InsertStandalone,
        RolloverIntoExistingSheet,
        Error
    }

    public enum AutoInsertSource
    {
        AutoInsertAi,
        AutoInsertRule,
        OpeningBalance
    }

    public interface IAutoInsertGroup
    {
        string Header { get; }
        string DisplayName { get; }
        List<AutoInsertRecord> AutoInserts { get; set; }
        bool BelongsToGroup(AutoInsertRecord record);
    }
}
