/*
 * Copy or JobDefault schedule, with Copy as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ScheduleType
    {
        Copy = 0,
        JobDefault = 1
    }
}
