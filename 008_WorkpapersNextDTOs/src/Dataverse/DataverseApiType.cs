/*
 * Accounting system connections for Dataverse. Members 0 to 6 have the same names and numbers as
 * CirrusApiType, so a cast between the two keeps the member name for those values, while Bgl360
 * and Fyi at 7 and 8 exist only here.
 */
using System;
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Dataverse
{
    public enum DataverseApiType
    {
        [Description("")] None = 0,
        [Description("MYOB")] Myob = 1,

        /// <summary>
        /// Is only available to Smart Workpapers
        /// </summary>
        [Obsolete("Is only available to Smart Workpapers")]
        [Description("MYOB Essentials")]
        MyobEssentials = 2,

        Xero = 3,
        [Description("Quickbooks Online")] QuickbooksOnline = 4,
        Class = 5,
        ActiveLedger = 6,
        Bgl360 = 7,
        Fyi = 8
    }
}
