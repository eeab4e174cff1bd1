/*
 * Unreconciled is -1, so Pending, not Unreconciled, is the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ReconciliationStatus
    {
        Unreconciled = -1,
        Pending = 0,
        Reconciled = 1
    }
}
