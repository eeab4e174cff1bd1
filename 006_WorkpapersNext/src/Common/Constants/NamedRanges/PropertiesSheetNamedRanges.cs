/*
 * Defined-name keys on the properties sheet, each with the "BF_" prefix. Only WorkpaperId matches
 * its CustomDocumentPropertyConstants string; the others use different text.
 */
namespace Workpapers.Next.Common.Constants.NamedRanges
{
    public static class PropertiesSheetNamedRanges
    {
        public const string WorkpaperId = "BF_WorkpaperId";

        public const string ProductNumber = "BF_ProductNumber";

        public const string LocalTemplateLocation = "BF_LocalTemplateLocation";

        public const string StarterVersion = "BF_StarterVersion";
        public const string DocumentType = "BF_DocumentType";
    }
}
