/*
 * Accounting systems an account list can come from; DescriptionAttribute supplies display names
 * such as APS, and AllToOther sits at 1000, so its number does not follow from its position.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum AccountSystem
    {
        [Description("")] None = 0,
        [Description("MYOB")] Myob = 1,
        Xero = 2,
        [Description("HandiLedger")] HandiLedger = 3,
        [Description("APS")] Aps = 4,
        [Description("MAS")] Mas = 5,
        Attache = 6,
        [Description("MYOB Accounts")] MyobAccounts = 7,
        [Description("Other")] AllToOther = 1000
    }
}
