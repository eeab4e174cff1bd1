/*
 * Two enums: internal row kinds, and the kind of value an update writes.
 */
namespace Workpapers.Next.Utilities
{
    internal enum RowType
    {
        Header,
        Content,
        Total,
        Blank
    }

    public enum UpdateValueType
    {
        Value,
        Date,
        Formula
    }
}
