/*
 * Any, positive or negative balance sign; zero, the default, is not a member.
 */
namespace Workpapers.Next.DTOs.Enums.Automation
{
    public enum BalanceSign : byte
    {
        Any = 1,
        Positive = 2,
        Negative = 3
    }
}
