namespace Workpapers.Next.Translation
{
    /// <summary>
    /// Words the add-in looks for in a workbook, such as the Index column headers.
    /// </summary>
    public enum Words
    {
        Links,
        Notes,
        Title
    }

    public static class WordsExtensions
    {
        /// <summary>
        /// The word as the workbook spells it; the templates are in English.
        /// </summary>
        public static string LangText(this Words word)
        {
            return word.ToString();
        }
    }
}
