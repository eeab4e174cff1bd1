/*
 * Classifies journal types for import, export and editing checks.
 */
namespace Workpapers.Next.DTOs.Journals;

public static class JournalTypeExtensions
{
    public static bool IsImportJournal(this JournalType type, bool excludeOpening = false)
    {
        // Import types are those with numeric values 10 to 19, so a value of 15 returns true and
        // 20 returns false; excludeOpening also rejects ImportedOpeningBalance.
        return (int) type is >= 10 and < 20 && (!excludeOpening || type != JournalType.ImportedOpeningBalance);
    }

    public static bool IsExportable(this JournalType type)
    {
        return type is not (JournalType.ImportedTrialBalance or JournalType.ImportedTransaction or JournalType.ImportedOpeningBalance);
    }

    public static bool IsEditable(this JournalType type)
    {
        return type is not JournalType.BalancingJournal;
    }

    public static bool IsUserChangeableJournalType(this JournalType type)
    {
        return type is JournalType.Journal;
    }
}
