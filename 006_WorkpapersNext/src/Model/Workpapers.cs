/*
 * Maps each WorkpaperType to a ReferenceType and defines the account row that the trial balance
 * repository fills by matching property names to sheet columns.
 */
using Workpapers.Next.Common;

namespace Workpapers.Next.Model
{
    public static class ReferenceTypeMethods
    {
        public static ReferenceType GetRefFromType(this WorkpaperType type)
        {
            switch (type)
            {
                case WorkpaperType.Comment:
                    return ReferenceType.Standalone;
                case WorkpaperType.Duplicate:
                    return ReferenceType.Worksheet;
                case WorkpaperType.ExternalSheet:
                    return ReferenceType.Worksheet;
                case WorkpaperType.Link:
                    return ReferenceType.Standalone;
                case WorkpaperType.LinkSheet:
                    return ReferenceType.Worksheet;
                case WorkpaperType.SelectionCancelled:
                    return ReferenceType.None;
                case WorkpaperType.SmartLink:
                    return ReferenceType.Standalone;
                case WorkpaperType.Worksheet:
                    return ReferenceType.Worksheet;
                // Any value not listed, including members added to the enum later, falls back to
                // None, the same result as a cancelled selection.
                default:
                    return ReferenceType.None;
            }
        }
    }

    /// <summary>
    /// ExcelRepositoryBase looks up each property name as a column name; a property with no
    /// matching column keeps its default value.
    /// </summary>
    public class ExcelTrialBalanceRow
    {
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
