/*
 * Starts at 1, so default(BalancePresence) is 0 and names no member.
 */
namespace Workpapers.Next.DTOs.Enums.Automation
{
    public enum BalancePresence : byte
    {
        AnyColumn = 1,
        PrimaryColumn = 2
    }
}
