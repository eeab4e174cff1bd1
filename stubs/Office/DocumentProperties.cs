// Stands in for the document-property interfaces of Microsoft Office's core library (office.dll,
// namespace Microsoft.Office.Core): the custom document properties a workbook exposes through
// Workbook.CustomDocumentProperties. The Excel stand-in implements them over the saved file.
using System.Collections;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties
    {
        msoPropertyTypeNumber = 1,
        msoPropertyTypeBoolean = 2,
        msoPropertyTypeDate = 3,
        msoPropertyTypeString = 4,
        msoPropertyTypeFloat = 5
    }

    /// <summary>A collection of document properties, 1-based like the COM collection.</summary>
    public interface DocumentProperties : IEnumerable
    {
        int Count { get; }

        /// <summary>Index is a 1-based position or a property name.</summary>
        DocumentProperty this[object Index] { get; }

        DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null);
    }

    public interface DocumentProperty
    {
        string Name { get; set; }

        object Value { get; set; }

        MsoDocProperties Type { get; }

        void Delete();
    }
}
