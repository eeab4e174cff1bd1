/*
 * Debit is +1 and Credit is -1, so (int)LedgerSide.Credit * 50 gives -50.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum LedgerSide
    {
        Debit = 1,
        Credit = -1
    }
}
