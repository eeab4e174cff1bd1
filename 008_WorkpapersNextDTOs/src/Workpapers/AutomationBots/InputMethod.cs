namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    /// <summary>
    /// Starts at 1; the values record where a datum's value came from.
    /// </summary>
    public enum InputMethod
    {
        /// <summary>
        /// Default value of the data based on some calculation
        /// </summary>
        Default = 1,

        /// <summary>
        /// User changed the datum and saved.
        /// But another stage requiring the datum is absent, so the manual value we not used.
        /// </summary>
        Manual = 2,

        /// <summary>
        /// Another stage required the datum, and the value used is the datum's existing InputMethod.
        /// </summary>
        Bot = 3,

        /// <summary>
        /// Another stage required the datum, and it has a manually entered value.
        /// </summary>
        Overridden = 4
    }
}
