/*
 * Workbook-level defined names. Ten of the eleven share the "Cl_" prefix; TrialBalanceLastImported
 * is the one without it.
 */
namespace Workpapers.Next.Common.Constants.NamedRanges
{
    public static class WorkbookNamedRanges
    {
        public const string TrialBalanceLastImported = "TrialBalance_LastImported";
        public const string SoftwareConnectionType = "Cl_SoftwareType";
        public const string SoftwareName = "Cl_Software";
        public const string SoftwareFileId = "Cl_FileId";
        public const string SoftwareUsername = "Cl_SoftwareUsername";
        public const string SoftwarePassword = "Cl_SoftwarePassword";
        public const string CirrusDatasetId = "Cl_DatasetId";
        public const string CirrusComparativeDatasetId = "Cl_ComparativeDatasetId";
        /// <summary>
        /// The value is "Cl_XPAImportMode". ShowComparatives and ShowVariances below likewise use
        /// "Software" values rather than their constant names.
        /// </summary>
        public const string XpaImportMode = "Cl_XPAImportMode";
        public const string ShowComparatives = "Cl_SoftwareComparatives";
        public const string ShowVariances = "Cl_SoftwareVariance";
    }
}
