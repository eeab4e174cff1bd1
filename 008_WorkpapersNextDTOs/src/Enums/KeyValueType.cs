/*
 * Key value or reconciliation field, numbered from 1; zero names no member.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum KeyValueType
    {
        KeyValue = 1,
        ReconciliationField = 2
    }
}
