using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Only the referenced properties in SourceAccountFlatDto are present here - any flat properties that are not "included" are nulled out
    /// </summary>
    public class SourceAccountUltraLightDto : ISourceAccountIdentity
    {
        /// <summary>
        /// Identity fields shared by all account shapes, so every derived shape carries them.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Gets or sets the account ID. See Account.AccountNo
        /// </summary>
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        /// <summary>
        /// Export fields are separate from AccountNo and AccountName, so an account can be sent out
        /// under a different number, name or code.
        /// </summary>
        public string ExportAccountNo { get; set; }
        public string ExportAccountName { get; set; }
        public string ExportCode { get; set; }
        public Classification Classification { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this account is inactive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if inactive; otherwise, <c>false</c>.
        /// </value>
        public bool Inactive { get; set; }
        public CurrentClassification? CurrentClassification { get; set; }
        public LedgerSide LedgerSide { get; set; }
        public ApiType ApiType { get; set; }

        /// <summary>
        /// Used in logs and lists; for example AccountNo "400" and AccountName "Sales" give "400
        /// Sales".
        /// </summary>
        public override string ToString()
        {
            return $"{AccountNo} {AccountName}";
        }
    }

    /// <summary>
    /// Adds hierarchy, tax, risk and mapping data to the identity fields.
    /// </summary>
    public class SourceAccountLightDto : SourceAccountUltraLightDto
    {
        public bool IsHeader { get; set; }
        public bool IsCustom { get; set; }
        public bool IsMasterAccount { get; set; }
        public int SortOrder { get; set; }
        public Guid? ParentAccountId { get; set; }
        /// <summary>
        /// Root parent account in the parent account chain. This property is null for all accounts not imported from connections.
        /// </summary>
        public Guid? RootParentAccountId { get; set; }
        /// <summary>
        /// Null when no flag has been set.
        /// </summary>
        public bool? Flag { get; set; }
        public string Notes { get; set; }
        public TaxonomyLightDto Taxonomy { get; set; }
        public bool IsPrimaryProduction { get; set; }
        public bool IsNonTaxable { get; set; }
        public bool IsLeadSchedule { get; set; }
        public RiskPriority RiskPriority { get; set; }
        public FirmAccountTypeDto AccountType { get; set; }
        public AccountTypeMode AccountTypeMode { get; set; }
        public MatchingRuleLightDto AccountTypeMatchingRule { get; set; }
        public string SourceAccountSystemId { get; set; }
        public Guid? StandardAccountId { get; set; }
        public int? MasterAccountId { get; set; }
        /// <summary>
        /// This is a bit of a per-request processing-intensive way to tell is there are child accounts with a StandardAccountId value. Use wisely if large amounts of data involved, or on bots or game plan execution. 
        /// </summary>
        public bool HasAvailableChildStandardAccounts { get; set; }

        public string BenchmarkCode { get; set; }
        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }
        /// <summary>
        /// Mapping code taken from a parent account, kept apart from the account's own MappingCode.
        /// </summary>
        public string InheritedMappingCode { get; set; }
        /// <summary>
        /// When true, rules are not applied to this account's children.
        /// </summary>
        public bool HideChildAccountsFromRules { get; set; }

        public List<TransientAccountPropertiesDto> TransientProperties { get; set; }
    }

    /// <summary>
    /// Full account, with its source and its parent account.
    /// </summary>
    public class SourceAccountDto : SourceAccountLightDto
    {
        public string Description { get; set; }
        public bool HasSourceAccountId { get; set; }
        public SourceLightDto Source { get; set; }
        public SourceAccountLightDto ParentAccount { get; set; }
    }
}
