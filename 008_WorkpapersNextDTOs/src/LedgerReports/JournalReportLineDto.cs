/*
 * Holds one account line in a journal report: a light account reference, memo, balance and
 * quantity. HasBalance is true when either amount is non-zero.
 */
using Workpapers.Next.DTOs.LedgerReports;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.LedgerReports
{
    public class JournalReportLineDto
    {
        public SourceAccountUltraLightDto SourceAccount { get; set; }

        public string Memo { get; set; }

        public decimal Balance { get; set; }

        public decimal Quantity { get; set; }

        public bool HasBalance => Balance != decimal.Zero || Quantity != decimal.Zero;

        public override string ToString()
        {
            return $"{SourceAccount}: {Balance:C}";
        }
    }
}
