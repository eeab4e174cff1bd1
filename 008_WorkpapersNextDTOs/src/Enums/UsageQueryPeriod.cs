/*
 * Relative month or year periods, with ThisMonth as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum UsageQueryPeriod
    {
        ThisMonth = 0,
        LastMonth = 1,
        ThisYear = 2,
        LastYear = 3
    }
}
