/*
 * Converts one Entry into the shared ledger row type, mapping its amount to Balance.
 */
using System.ComponentModel;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.PelvetroServices.Model
{
    public class PelvetroLedgerRow : LedgerRow
    {
        internal PelvetroLedgerRow(Entry entry, bool includeAccountCode)
        {
            // When includeAccountCode is false, Account is set to null rather than an empty
            // string.
            Account = includeAccountCode ? entry.FullAccountCode : null;
            Date = entry.TransactionDate;
            Description = entry.Description;
            Quantity = entry.Quantity;
            Balance = entry.Amount;
        }
        public override string ToString()
        {
            return $"|| {Date.ToShortDateString()} || {Description} || {Balance} ||";
        }
    }
}
