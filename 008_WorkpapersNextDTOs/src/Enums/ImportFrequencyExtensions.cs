/*
 * Gives the number of months in one import period: 12, 3 or 1, and null for any other frequency.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public static class ImportFrequencyExtensions
    {
        public static int? Months(this ImportFrequency frequency)
        {
            if (frequency == ImportFrequency.Annual) return 12;
            if (frequency == ImportFrequency.Quarterly) return 3;
            if (frequency == ImportFrequency.Monthly) return 1;
            return null;
        }
    }
}
