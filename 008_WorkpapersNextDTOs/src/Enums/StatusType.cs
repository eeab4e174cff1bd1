/*
 * Categories of status, with CustomStatus as the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum StatusType
    {
        CustomStatus = 0,
        RecordStatus = 1,
        ClientQueryStatus = 2,
        BinderStatus = 3
    }
}
