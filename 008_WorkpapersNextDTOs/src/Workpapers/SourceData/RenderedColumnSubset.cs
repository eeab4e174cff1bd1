namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Determines the rendered column of a journal to use as a modifier of a supporting worksheet balance.
    /// 
    /// For example a Distribution Worksheet adds the "Adjustment" value to the "Imported" value to resolve a correct value to pass on to the parent Tax Worksheet record.
    /// 
    /// </summary>
    public enum RenderedColumnSubset
    {
        /// <summary>
        /// Imported is the default at 0.
        /// </summary>
        Imported = 0,
        Adjustment = 1
    }
}
