/*
 * Names the custom document property keys that workbooks carry. Each constant is a key string, and
 * several of them share the "BF_" prefix.
 */
namespace Workpapers.Next.Common.Constants
{
    public class CustomDocumentPropertyConstants
    {
        /// <summary>
        /// This is the same string as PropertiesSheetNamedRanges.WorkpaperId, while the other keys
        /// here use different text from their properties-sheet counterparts.
        /// </summary>
        public const string WorkpaperId = "BF_WorkpaperId";

        public const string ProductNumber = "BF_Document_ID";

        public const string LocalTemplateLocation = "BF_Document_Location";

        public const string StarterVersion = "Starter_Version";

        public const string IxsaLiaDocumentFlag = "BF_Document";

        public const string MelrivexDocumentFlag = "Rep_Workpaper";
        public const string ClassWorkpaperFlag = "Class_Workpaper";

        public const string ConnectedSmsfWorkpaperFlag = "Connected_SMSF_Workpaper";

        public const string ConnectedWorkpaperFlag = "Connected_Workpaper";

        public const string PelvetroWorkpaperFlag = "Pelvetro_Workpaper";
    }
}
