namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// Indicates the user interface to use in the UI.
    /// </summary>
    /// <remarks>
    /// This can be set at the subscription, office, user, engagement levels.
    /// Only applies to Active Workpapers
    /// </remarks>
    public enum WorkpapersVersion
    {
        /// <summary>
        /// Starts at 1, so 0 means no version is set at that level.
        /// </summary>
        SmartWorkpapers = 1,
        ActiveWorkpapers = 2
    }
}
