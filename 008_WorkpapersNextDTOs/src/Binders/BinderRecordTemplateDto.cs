/*
 * Three-level record template DTO chain. The ultra-light level holds owner ids, default title and
 * notes, the linked workpaper record template id, and an archived flag. The light level adds two
 * sort orders, proposal level, section code, account type, balance presence and sign, thresholds
 * and the workpaper record template object. The full level adds find and date filters plus entity
 * type and jurisdiction lists.
 */
using System;
using System.Collections.Generic;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Enums.Automation;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Templates.Automation;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderRecordTemplateUltraLightDto
    {
        public Guid Id { get; set; }
        public Guid? BinderTemplateId { get; set; }
        public Guid? BinderTypeId { get; set; }
        public Guid? BinderTypeRecordTemplateSetId { get; set; }
        public string DefaultTitle { get; set; }
        public string DefaultNotes { get; set; }
        public Guid? WorkpaperRecordTemplateId { get; set; }
        public bool Archived { get; set; }
    }

    public class BinderRecordTemplateLightDto: BinderRecordTemplateUltraLightDto
    {
        /// <summary>
        /// SortOrder and MasterSortOrder are two separate orderings, both non-nullable.
        /// </summary>
        public int SortOrder { get; set; }
        public int MasterSortOrder { get; set; }
        public RecordProposalLevel Level { get; set; }
        public string SectionCode { get; set; }
        public AccountTypeLightDto AccountType { get; set; }
        public bool IsMaster { get; set; } 
        public BalancePresence? BalancePresence { get; set; }
        public BalanceSign BalanceSign { get; set; }
        /// <summary>
        /// LowerThreshold and UpperThreshold are both nullable, so either bound may be unset.
        /// </summary>
        public decimal? LowerThreshold { get; set; }
        public decimal? UpperThreshold { get; set; }
        public WorkpaperRecordTemplateUltraLightDto WorkpaperRecordTemplate { get; set; }
        public bool ProposeMultiple { get; set; }
    }

    public class BinderRecordTemplateDto : BinderRecordTemplateLightDto
    {
        public BinderRecordTemplateFindFilterDto FindFilter { get; set; }
        public BinderRecordTemplateDateFilterDto DateFilter { get; set; }
        public List<EntityType> EntityTypes { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }
}
