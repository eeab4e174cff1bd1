/*
 * Legal entity kinds stored as a byte and numbered 1 to 15 with no zero member, so
 * default(EntityType) names none; DescriptionAttribute spaces the compound names for display.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum EntityType : byte
    {
        Company = 1,
        [Description("Unit Trust")] UnitTrust = 2,
        [Description("Discretionary Trust")] DiscretionaryTrust = 3,
        Partnership = 4,
        Individual = 5,
        [Description("Superannuation Fund")] SuperannuationFund = 6,
        Association = 7,
        Generic = 8,
        Society = 9,
        [Description("Charitable Company")] CharitableCompany = 10,
        [Description("Limited Partnership")] LimitedPartnership = 11,
        [Description("Limited Liability Partnership")] LimitedLiabilityPartnership = 12,
        /// <summary>
        /// Trust, Estate and PensionFund take 13 to 15; any new member needs a value above 15 and
        /// no higher than 255 to fit the byte.
        /// </summary>
        Trust = 13,
        Estate = 14,
        [Description("Pension Fund")] PensionFund = 15
    }
}
