namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// Business activity statement reporting frequencies
    /// </summary>
    public enum BasFrequency
    {
        /// <summary>
        /// Quarterly is 0 and therefore the default frequency.
        /// </summary>
        Quarterly = 0,
        Monthly = 1,
        Annual = 2
    }
}
