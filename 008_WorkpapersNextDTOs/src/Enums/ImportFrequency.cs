/*
 * Import periods in a byte; AllTransactions jumps to 6, leaving 3 to 5 unnamed.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ImportFrequency : byte
    {
        Annual = 0,
        Quarterly = 1,
        Monthly = 2,

        AllTransactions = 6
    }
}
