/*
 * Depreciation methods, with SmallBusinessRules and CapitalAllowances at 0 and 1 and the other
 * three at 10 to 12; every member has display text through DescriptionAttribute.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum DepreciationMethod
    {
        [Description("Small Business Rules")] SmallBusinessRules = 0,
        [Description("Capital Allowances")] CapitalAllowances = 1,
        [Description("Straight Line")] StraightLine = 10,
        [Description("Reducing Balance")] ReducingBalance = 11,
        [Description("Units of Production")] UnitsOfProduction = 12
    }
}
