/*
 * No swinging, or swinging on the primary column or on all columns.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum SwingingBehaviour
    {
        None = 0,
        SwingOnPrimaryColumn = 1,
        SwingOnAllColumns = 2
    }
}
