namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// AccountName is the default at 0.
    /// </summary>
    public enum MatchType : byte
    {
        /// <summary>
        /// Matches the account name
        /// </summary>
        AccountName = 0,

        /// <summary>
        /// Matches the account number
        /// </summary>
        AccountNumber = 1,

        /// <summary>
        /// Matches the account classification and current classification
        /// </summary>
        AccountType = 2
    }
}
