/*
 * Gathers the string keys that name index columns in one static class, so every caller uses the
 * same spelling. The value is what gets compared, not the constant name.
 */
namespace Workpapers.Next.Common.Constants
{
    public static class IndexColumnConstants
    {
        public const string SortId = "SortId";
        public const string Formatting = "Formatting";
        public const string AccountName = "AccountName";
        public const string Balance = "Balance";
        public const string RelatedBalance = "RelatedBalance";
        public const string Comparatives = "Comparatives";
        public const string Reconcile = "Reconcile";
        public const string Reconciled = "Reconciled";
        public const string ReconcileTo = "ReconcileTo";
        public const string Notes = "Notes";
        public const string Title = "Title";
        public const string Links = "Links";
        /// <summary>
        /// The value is "ChecklistCount", without the "Workpaper" part that the constant name
        /// carries.
        /// </summary>
        public const string WorkpaperChecklistCount = "ChecklistCount";

        public const string Ref = "Ref";

        public const string Mode = "Mode";
    }
}
