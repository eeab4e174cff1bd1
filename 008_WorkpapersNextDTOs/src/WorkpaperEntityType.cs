/*
 * Lists legal entity types with explicit values 0 to 6. Description attributes give spaced names
 * for SoleTrader and SuperannuationFund and a null description for Unspecified.
 */
namespace Workpapers.Next.DTOs
{
    public enum WorkpaperEntityType
    {
        [System.ComponentModel.Description(null)] Unspecified = 0,
        Company = 1,
        Trust = 2,
        Partnership = 3,
        [System.ComponentModel.Description("Sole Trader")]SoleTrader = 4,
        [System.ComponentModel.Description("Superannuation Fund")]SuperannuationFund = 5,
        Association = 6,
    }
}
