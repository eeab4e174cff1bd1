/*
 * Chart account record holding classification, ledger side, number and name, parent and
 * swinging-parent links, account type and mode, class, tax settings, ordering, state flags, and
 * mapping and export codes. Swinging details are held in a separate info object. ToString joins
 * the number and name for display.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    public class CirrusAccount
    {
        public Guid Id { get; set; }
        public Classification Classification { get; set; }

        // required for defaulting new accounts
        public CurrentClassification? CurrentClassification { get; set; }
        public LedgerSide LedgerSide { get; set; }
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public Guid? ParentId { get; set; }
        public Classification? SourceClassification { get; set; }

        public int AccountTypeId { get; set; }
        public AccountTypeMode AccountTypeMode { get; set; }

        public AccountClass AccountClass { get; set; }
        public int? SystemAccount { get; set; }
        
        public Guid? TaxonomyId { get; set; }
        public bool IsPrimaryProduction { get; set; }
        public bool IsNonTaxable { get; set; }
        public int SortOrder { get; set; }

        public bool Inactive { get; set; }
        public bool IsLeadSchedule { get; set; }
        public bool IsCustom { get; set; }

        public Guid? SwingingParentId { get; set; }

        public CirrusSwingingAccountInfo SwingingInfo { get; set; }


        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }
        public string BenchmarkCode { get; set; }
        public string ExportCode { get; set; }

        public string ExportAccountNo { get; set; }
        public string ExportAccountName { get; set; }


        public override string ToString()
        {
            // Falls back to the name alone when AccountNo is null or empty; e.g. 4000 and Sales
            // give "4000 Sales", while a null name with number 4000 gives "4000 " with a trailing
            // space.
            return string.IsNullOrEmpty(AccountNo)
                       ? AccountName
                       : AccountNo + " " + AccountName;
        }
    }
}
