/*
 * A matching rule pairs a find side (type, classification, find text, mode and account type) with
 * the values it sets on matched accounts: account type, taxonomy, tax flags, risk priority, codes,
 * standard account and header match. The light DTO holds only the find side.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class MatchingRuleLightDto
    {
        public Guid Id { get; set; }
        public MatchType Type { get; set; }
        public Classification? Classification { get; set; }
        public string Find { get; set; }
        public MatchMode? Mode { get; set; }
        public AccountTypeLightDto FindAccountType { get; set; }
    }

    public class MatchingRuleDto : MatchingRuleLightDto
    {
        public bool IsMaster { get; set; }
        public int SortOrder { get; set; }
        public bool FindCaseSensitive { get; set; }
        public AccountTypeLightDto AccountType { get; set; }
        /// <summary>
        /// Carried apart from Taxonomy, so a null Taxonomy alone does not say whether the rule sets
        /// one.
        /// </summary>
        public bool SetTaxonomyId { get; set; }
        public TaxonomyLightDto Taxonomy { get; set; }
        /// <summary>
        /// Nullable along with IsNonTaxable and RiskPriority, so a rule can leave each of these
        /// values without a setting.
        /// </summary>
        public bool? IsPrimaryProduction { get; set; }
        public bool? IsNonTaxable { get; set; }
        public RiskPriority? RiskPriority { get; set; }
        public bool OverrideManualValues { get; set; }
        public bool SetToManualAfterMatch { get; set; }

        public string BenchmarkCode { get; set; }
        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }

        public TemplateStandardAccountDto TemplateStandardAccount { get; set; }

        public HeaderMatchDto HeaderMatch { get; set; }
    }
}
