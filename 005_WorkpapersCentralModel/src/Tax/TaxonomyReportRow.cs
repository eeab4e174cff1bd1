/*
 * One report row linking a source account, by id, number and name, to a taxonomy entry, with
 * production and deductibility flags, Balance, BalanceDrCr, an integer LedgerSide and IsSwinging.
 */
using System;

namespace Workpapers.Central.Model.Tax
{
    public class TaxonomyReportRow
    {
        public Guid SourceAccountId { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public string TaxonomyId { get; set; }
        public string Taxonomy { get; set; }
        public bool IsPrimaryProduction { get; set; }
        public bool IsNonDeductible { get; set; }
        public decimal Balance { get; set; }
        public decimal BalanceDrCr { get; set; }
        public int LedgerSide { get; set; }
        public bool IsSwinging { get; set; }
    }
}
