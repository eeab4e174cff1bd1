/*
 * File kinds grouped by numeric range, from Office formats at 1 to 4 up to Other at 99.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum DocumentFileType
    {
        Word = 1,
        Excel = 2,
        Powerpoint = 3,
        Visio = 4,
        PDF = 20,
        Email = 30,
        Text = 31,
        Video = 40,
        Image = 41,
        Database = 50,
        Other = 99
    }
}
