namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// The default workflow state of a workpaers record.
    /// </summary>
    public enum RecordStatusType
    {
        /// <summary>
        /// Created at 0 is the default state.
        /// </summary>
        Created = 0,
        InProgress = 1,

        ReworkRequired = 2,
        ClientQuery = 3,
        ReadyForReview = 4,
        Approved = 5,
        Complete = 6
    }
}
