/*
 * Total row kinds for export; Normal is the zero default.
 */
namespace Workpapers.Next.DTOs.Export
{
    public enum TotalRowType
    {
        Normal = 0,
        Calculation = 1,
        CalculationPercentage = 2
    }
}
