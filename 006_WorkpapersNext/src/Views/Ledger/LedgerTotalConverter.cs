/*
 * Turns a group from a grouped collection view into a formatted total for the column named by the
 * converter parameter, which is Debit, Credit or Balance.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Workpapers.Next.DTOs;
using Workpapers.Next.Common;

namespace Workpapers.Next.Views.Ledger
{
    public class LedgerTotalConverter : IValueConverter
    {
        /// <summary>
        /// Sum or util the LedgerRow grouped by account
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Items that aren't LedgerRow, and null amounts, count as zero in every sum.
            var grp = value as System.Windows.Data.CollectionViewGroup;
            var item = parameter as string;
            decimal? summatedLedger;

            switch (item)
            {
                case "Debit":
                    summatedLedger = grp.Items.Sum(x => (x as LedgerRow)?.Debit ?? 0);
                    break;
                case "Credit":
                    summatedLedger = grp.Items.Sum(x => (x as LedgerRow)?.Credit ?? 0);
                    break;
                case "Balance":
                    summatedLedger = grp.Items.Sum(x => (x as LedgerRow)?.Balance ?? 0);

                    // A positive balance is shown as a debit, and anything else as a credit with
                    // the sign removed. For example, -150 gives 150.00 Cr, and zero gives 0.00 Cr.
                    if (summatedLedger > 0)
                        return $"{summatedLedger:N2} Dr";
                    else
                        return $"{-summatedLedger:N2} Cr";

                default:
                    // An unknown parameter shows this text in place of a total instead of
                    // throwing.
                    return "Bad Param";
            }

            return $"{summatedLedger:N2}";
        }

        // No need to implement converting back on a one-way binding 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
