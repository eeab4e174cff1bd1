/*
 * Input shapes for matching rules. The update model mirrors MatchingRuleDto but refers to the
 * account type, taxonomy and template standard account by ID instead of nested objects.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class MatchingRuleUpdateModel
    {
        public MatchType Type { get; set; }
        public Classification? Classification { get; set; }
        public string Find { get; set; }
        public int? FindAccountTypeId { get; set; }
        public bool FindCaseSensitive { get; set; }
        public MatchMode? Mode { get; set; }

        public int? AccountTypeId { get; set; }
        public bool SetTaxonomyId { get; set; }
        public Guid? TaxonomyId { get; set; }

        public bool? IsPrimaryProduction { get; set; }
        public bool? IsNonTaxable { get; set; }
        public RiskPriority? RiskPriority { get; set; }
        public bool OverrideManualValues { get; set; }
        public bool SetToManualAfterMatch { get; set; }
        public string BenchmarkCode { get; set; }
        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }
        public Guid? TemplateStandardAccountId { get; set; }

        public HeaderMatchModel HeaderMatch { get; set; }
    }

    /// <summary>
    /// IsMaster and MatchingRuleSetId appear only here, so they are given at creation and cannot be
    /// changed through the update model.
    /// </summary>
    public class MatchingRuleCreateModel : MatchingRuleUpdateModel
    {
        public bool IsMaster { get; set; }
        public Guid? MatchingRuleSetId { get; set; }
    }
}
