/*
 * Both enums use explicit values. AutoInsertScreen starts at 1, so its default value 0 names no
 * member.
 */
namespace Workpapers.Next.Utilities.Reporting
{
    public enum AutoInsertAction
    {
        Cancel = 0,
        Proceed = 1
    }

    public enum AutoInsertScreen
    {
        AutoInsertOptions = 1,
        AutoInsert = 2
    }
}
