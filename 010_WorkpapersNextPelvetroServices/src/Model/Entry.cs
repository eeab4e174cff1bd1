/*
 * Holds one ledger transaction for an account and sub-code, with its amount, quantity and
 * description; PelvetroLedgerRow copies these into the shared row shape.
 */
using System;

namespace Workpapers.Next.PelvetroServices.Model
{
    class Entry
    {
        [System.ComponentModel.Description("Transaction Date")]
        internal DateTime TransactionDate { get; set; }

        [System.ComponentModel.Description("Account Code")]
        internal string AccountCode { get; set; }

        [System.ComponentModel.Description("Account SubCode")]
        internal string AccountSubCode { get; set; }

        internal decimal Amount { get; set; }

        internal decimal Quantity { get; set; }

        internal string Description { get; set; }

        /// <summary>
        /// Here the code is a string rather than a number, so a whitespace sub-code gives the code
        /// text exactly as stored.
        /// </summary>
        internal string FullAccountCode
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(AccountSubCode))
                {
                    return $"{AccountCode}/{AccountSubCode}";
                }
                return AccountCode.ToString();
            }
        }

        public override string ToString()
        {
            // The slash is always printed, even when the sub-code is empty.
            return $"({TransactionDate.ToShortDateString()}) {AccountCode}/{AccountSubCode}: {Description} - {Amount}";
        }
    }
}
