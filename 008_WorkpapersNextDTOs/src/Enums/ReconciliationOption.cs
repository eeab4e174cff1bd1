/*
 * Reconciliation options Field, Value and External; Field is the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum ReconciliationOption
    {
        Field = 0,
        Value = 1,
        External = 2
    }
}
