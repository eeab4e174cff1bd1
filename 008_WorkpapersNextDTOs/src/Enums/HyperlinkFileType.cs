/*
 * Hyperlink kinds numbered 0 to 14 without gaps, plus Other at 99, with Link as the zero default
 * value.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum HyperlinkFileType
    {
        Link = 0,
        CSV = 1,
        Email = 2,
        Image = 3,
        Invoice = 4,
        Letter = 5,
        Meeting = 6,
        Note = 7,
        PDF = 8,
        Phone = 9,
        Presentation = 10,
        Spreadsheet = 11,
        Template = 12,
        Text = 13,
        Zipped = 14,
        Other = 99
    }
}
