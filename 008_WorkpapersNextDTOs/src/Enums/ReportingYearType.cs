/*
 * Financial or fringe benefits tax year; Financial is the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ReportingYearType
    {
        Financial = 0,
        FringeBenefitsTax = 1
    }
}
