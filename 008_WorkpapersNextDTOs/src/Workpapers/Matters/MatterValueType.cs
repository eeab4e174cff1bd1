/*
 * Matter value kinds; the same as BinderFieldValueType for 0 to 3, plus Boolean.
 */
namespace Workpapers.Next.DTOs.Workpapers.Matters
{
    public enum MatterValueType
    {
        Text = 0,
        TextArea = 1,
        Number = 2,
        Date = 3,
        Boolean = 4
    }
}
