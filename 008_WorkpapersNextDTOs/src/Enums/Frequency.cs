/*
 * Recurrence frequencies with spaced values, from 10 for Weekly to 480.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum Frequency
    {
        Weekly = 10,
        Fortnightly = 20,
        Monthly = 40,
        Quarterly = 120,
        BiAnnually = 240,
        Annually = 480
    }
}
