namespace Workpapers.Next.Common.Constants
{
    /// <summary>
    /// Any status matching one of these strings counts as completed.
    /// </summary>
    public static class StatusConstants
    {
        // Hard coded to support spelling mistakes in Central
        public static readonly string[] CompletedStatuses = { "Complete", "Superceded", "Superseded" };
    }
}
