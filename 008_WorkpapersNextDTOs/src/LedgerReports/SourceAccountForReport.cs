/*
 * Report view of a source account with a display label; the mapping subclass adds the source
 * system id alongside the inherited number and name.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.LedgerReports
{
    public class SourceAccountForReportDto
    {
        public Guid Id { get; set; }
        public Guid? AccountId { get; set; }
        public Classification Classification { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }

        /// <summary>
        /// AccountNo "4000" with AccountName "Sales" gives "4000 Sales"; a blank number gives the
        /// name alone.
        /// </summary>
        public string DisplayName => !string.IsNullOrWhiteSpace(AccountNo)
            ? AccountNo + " " + AccountName
            : AccountName;
    }

    public class SourceAccountMappingDto : SourceAccountForReportDto, ISourceAccountExternalMapping
    {
        public string SourceAccountSystemId { get; set; }
    }
}
