/*
 * Priority levels spaced at 0, 30, 60 and 100, so they compare in listed order.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum RiskPriority
    {
        Low = 0,
        Normal = 30,
        High = 60,
        Critical = 100
    }
}
