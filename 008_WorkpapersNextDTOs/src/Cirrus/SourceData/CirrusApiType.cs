/*
 * Source data connections available through Cirrus, each with an explicit value;
 * DescriptionAttribute gives display names where the member name needs spacing or capitals.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    public enum CirrusApiType
    {
        [Description("")] None = 0,
        [Description("MYOB")] Myob = 1,
        [Description("MYOB Essentials")] MyobEssentials = 2,
        Xero = 3,
        [Description("Quickbooks Online")] QuickbooksOnline = 4,
        Class = 5,
        ActiveLedger = 6
    }
}
