namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// Determines what period the entity is to be included in
    /// </summary>
    public enum IncludePeriod : byte
    {
        /// <summary>
        /// Starts at 1. The date values say which bounds apply: one date, or two for BetweenDates.
        /// </summary>
        Always = 1,
        OnOrBeforeDate = 2,
        BetweenDates = 3,
        OnOrAfterDate = 4
    }
}
