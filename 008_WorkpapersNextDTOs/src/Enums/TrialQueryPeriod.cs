/*
 * Relative week or month periods for queries, with ThisWeek as zero.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum TrialQueryPeriod
    {
        ThisWeek = 0,
        LastWeek = 1,
        NextWeek = 2,
        ThisMonth = 3,
        LastMonth = 4,
        NextMonth = 5
    }
}
