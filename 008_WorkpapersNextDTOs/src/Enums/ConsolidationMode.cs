/*
 * Consolidation views; None carries the display text Show All, and the other two modes are
 * labelled through DescriptionAttribute too.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum ConsolidationMode : byte
    {
        [Description("Show All")] None = 0,
        [Description("Consolidated Balances")] ConsolidatedBalances = 1,
        [Description("Elimination Entries")] EliminationEntries = 2
    }
}
