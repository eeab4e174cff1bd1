// Stands in for the document-property interfaces of Microsoft Office's core library (office.dll,
// namespace Microsoft.Office.Core): the custom document properties a workbook exposes through
// Workbook.CustomDocumentProperties. The Excel stand-in implements them over the saved file.
namespace Microsoft.Office.Core
{
    /// <summary>A collection of document properties, 1-based like the COM collection.</summary>
    public interface DocumentProperties
    {
        int Count { get; }

        /// <summary>Index is a 1-based position or a property name.</summary>
        DocumentProperty this[object Index] { get; }
    }

    public interface DocumentProperty
    {
        string Name { get; }

        object Value { get; }
    }
}
