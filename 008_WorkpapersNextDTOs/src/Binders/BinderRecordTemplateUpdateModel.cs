/*
 * Input for a record template that mirrors BinderRecordTemplateDto, but uses ids (AccountTypeId,
 * WorkpaperRecordTemplateId) in place of nested objects and model versions of the filters.
 */
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Enums.Automation;
using Workpapers.Next.DTOs.Templates.Automation;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderRecordTemplateUpdateModel
    {
        /// <summary>
        /// Id is nullable, so the model can arrive without one.
        /// </summary>
        public Guid? Id { get; set; }

        public string DefaultTitle { get; set; }

        public string DefaultNotes { get; set; }
        public int SortOrder { get; set; }
        public int MasterSortOrder { get; set; }
        public int? AccountTypeId { get; set; }

        /// <summary>
        /// This id is a non-nullable Guid here but nullable in the DTO; an omitted value becomes
        /// Guid.Empty.
        /// </summary>
        public Guid WorkpaperRecordTemplateId { get; set; }

        public BinderRecordTemplateDateFilterModel DateFilter { get; set; }

        /// <summary>
        /// FindFilter starts as an empty model, so it is non-null unless a caller sets it to null.
        /// DateFilter has no initializer and starts as null.
        /// </summary>
        public BinderRecordTemplateFindFilterModel FindFilter { get; set; } = new BinderRecordTemplateFindFilterModel();
        public List<EntityType> EntityTypes { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
        public RecordProposalLevel Level { get; set; }
        public BalancePresence? BalancePresence { get; set; }
        public BalanceSign BalanceSign { get; set; }
        public decimal? LowerThreshold { get; set; }
        public decimal? UpperThreshold { get; set; }
        public bool ProposeMultiple { get; set; }
        public string SectionCode { get; set; }
    }
}
