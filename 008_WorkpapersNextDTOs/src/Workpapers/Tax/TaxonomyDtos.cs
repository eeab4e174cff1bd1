/*
 * Taxonomy entries in light and full form, plus a report row that pairs a source account with its
 * taxonomy, tax flags, balance and swinging state.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Workpapers.Tax
{
    public class TaxonomyLightDto
    {
        public Guid Id { get; set; }
        public string FullName { get; set; }
        public string NamespaceFriendlyName { get; set; }
        public string FriendlyName { get; set; }
    }

    public class TaxonomyDto : TaxonomyLightDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsAccountBalance { get; set; }
        public string NamedRangePrefix { get; set; }
        public bool IsArray { get; set; }
        /// <summary>
        /// Nullable, so a taxonomy can have no ledger side; ExpiryDate is nullable in the same way,
        /// so it can have no expiry.
        /// </summary>
        public LedgerSide? LedgerSide { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }

    public class TaxonomyReportRowDto
    {
        public SourceAccountUltraLightDto Account { get; set; }
        public TaxonomyLightDto Taxonomy { get; set; }
        public bool IsPrimaryProduction { get; set; }
        public bool IsNonTaxable { get; set; }
        /// <summary>
        /// A decimal here, while TaxValueDto.Value is a nullable double.
        /// </summary>
        public decimal Balance { get; set; }
        public bool IsSwinging { get; set; }
    }
}
