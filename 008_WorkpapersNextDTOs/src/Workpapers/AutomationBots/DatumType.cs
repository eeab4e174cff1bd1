/*
 * Kinds of datum value a bot handles, numbered from 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum DatumType
    {
        Transaction = 1,
        Boolean = 2,
        Balance = 3,
        KeyValue = 4
    }
}
