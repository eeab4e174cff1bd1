/*
 * Kinds of bot parameter, from Account at zero to Document.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum ParamType
    {
        Account = 0,
        Record = 1,
        Journal = 2,
        Datum = 3,
        Document = 4
    }
}
