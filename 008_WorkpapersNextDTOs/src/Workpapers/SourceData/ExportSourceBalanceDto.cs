/*
 * One account's balance for export, identified by a string ID, number and name. Balance is
 * nullable, so an account can be sent without an amount.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class ExportSourceBalanceDto
    {
        public string AccountId { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public Classification Classification { get; set; }
        public decimal? Balance { get; set; }
    }
}
