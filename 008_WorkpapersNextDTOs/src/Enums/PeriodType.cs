/*
 * All or Annual periods, with All as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum PeriodType
    {
        All = 0,
        Annual = 1
    }
}
