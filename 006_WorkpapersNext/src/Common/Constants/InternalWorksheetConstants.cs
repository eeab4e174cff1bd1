/*
 * Fixed worksheet names kept in one static class. Four of the seven carry the "HNSW_" prefix,
 * while Home, Index and Taxonomy are plain names.
 */
namespace Workpapers.Next.Common.Constants
{
    public static class InternalWorksheetConstants
    {
        public const string HomeSheetName = "Home";
        public const string IndexSheetName = "Index";
        public const string StatusLogSheetName = "HNSW_StatusLog";
        public const string ItemsCountSheetName = "HNSW_ItemsCount";
        public const string SummarySheetName = "HNSW_Summary";
        public const string PropertiesSheetName = "HNSW_Properties";
        public const string TaxonomySheetName = "Taxonomy";
    }
}
