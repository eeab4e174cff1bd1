/*
 * Defines a read-only trial balance row: sort order, nesting level, format, section, account name,
 * current and comparative balances, and commands.
 */
namespace Workpapers.Next.DTOs
{
    public interface ITrialBalanceRow
    {
        string Id { get; }
        int SortOrder { get; }
        int Level { get; }
        string Format { get; }
        string Section { get; }
        string AccountName { get; }
        decimal CurrentBalance { get; }
        decimal ComparativeBalance { get; }
        string Commands { get; }
    }
}
