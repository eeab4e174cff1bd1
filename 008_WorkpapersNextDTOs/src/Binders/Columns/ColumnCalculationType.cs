/*
 * Calculation kinds for a binder column; the two percentage members carry display text through
 * DescriptionAttribute.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Binders.Columns
{
    public enum ColumnCalculationType
    {
        Variance = 0,
        [Description("% Variance")] PercentVariance = 1,
        [Description("% of Sales")] PercentOfSales = 2
    }
}
