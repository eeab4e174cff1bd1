/*
 * Marks a binder column as normal or calculated, with Normal as the zero default.
 */
namespace Workpapers.Next.DTOs.Binders.Columns
{
    public enum ColumnType
    {
        Normal = 0,
        Calculation = 1
    }
}
