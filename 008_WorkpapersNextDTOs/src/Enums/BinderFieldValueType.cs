/*
 * Value kinds for a binder field, with Text as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum BinderFieldValueType
    {
        Text = 0,
        TextArea = 1,
        Number = 2,
        Date = 3
    }
}
