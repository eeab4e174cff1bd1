/*
 * Transaction kinds numbered 0 to 20 without gaps; Unknown is the zero default, so an unset value
 * reads as Unknown.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum TransactionType
    {
        Unknown = 0,
        SupplierInvoice = 1,
        AccountsPayableCreditNote = 2,
        SalesInvoice = 3,
        AccountReceivableCreditNote = 4,
        AccountsPayableOverpayment = 5,
        AccountsPayablePrepayment = 6,
        AccountsReceivableOverpayment = 7,
        AccountsReceivablePrepayment = 8,
        ReceiveOverpayment = 9,
        SpendOverpayment = 10,
        Receive = 11,
        ReceivePrepayment = 12,
        Spend = 13,
        SpendPrepayment = 14,
        ReceiveTransfer = 15,
        SpendTransfer = 16,
        GeneralJournal = 17,
        InventoryAdjustment = 18,
        /// <summary>
        /// Because the values are contiguous, Enum.IsDefined accepts exactly the integers 0 to 20
        /// for this type.
        /// </summary>
        OpeningBalance = 19,
        ClosingBalance = 20
    }
}
