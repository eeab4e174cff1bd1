namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Determines how to use the search string when finding source accounts to
    /// map to the group summary.
    /// 
    /// Based on a value from the LegacyManagement.xcomp enum of the same name for
    /// a feature from the old ActiveWorkpapers system.
    /// 
    /// </summary>
    public enum MatchMode : byte
    {
        /// <summary>
        /// Default at 0: the search string may match at any position.
        /// </summary>
        Anywhere = 0,

        /// <summary>
        /// Matches the left-most charactors in the search string to the:
        ///   - source account number
        ///   - source account name
        /// </summary>
        BeginsWith = 1,

        /// <summary>
        /// Matches the right-most charactors in the search string to the:
        ///   - source account number
        ///   - source account name
        /// </summary>
        EndsWith = 2,

        /// <summary>
        /// Matches the entire search string to either to either the source account:
        ///   - source account number
        ///   - source account name
        /// </summary>
        Entire = 3
    }
}
