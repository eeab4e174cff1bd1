/*
 * Partial update input for a record, in which every field is wrapped in SettableValue. The
 * reconciliation fields sit in a base class that the record update model extends and the create
 * model inherits.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    /// <summary>
    /// Workpaper record.
    /// </summary>
    public class WorkpaperRecordUpdateModel: WorkpaperRecordReconciliationUpdateModel
    {
        public SettableValue<Guid?> WorksheetId { get; set; }
        public SettableValue<Guid?> BinderSectionId { get; set; }
        public SettableValue<Guid?> SourceAccountId { get; set; }
        public SettableValue<string> Title { get; set; }
        public SettableValue<string> Notes { get; set; }

        /// <summary>
        /// Optional flag.
        /// </summary>
        public SettableValue<bool?> Flag { get; set; }
        public SettableValue<int> SortOrder { get; set; }
        public SettableValue<bool> RollOver { get; set; }
        public SettableValue<RiskPriority> RiskPriority { get; set; }
        public SettableValue<string> DocumentId { get; set; }
        /// <summary>
        /// Takes a status Guid, while the light view returns a full RecordStatusDto.
        /// </summary>
        public SettableValue<Guid> StatusId { get; set; }
        public SettableValue<decimal?> Tolerance { get; set; }
    }

    public class WorkpaperRecordReconciliationUpdateModel
    {
        public SettableValue<decimal?> ReconciliationAmount { get; set; }
        public SettableValue<ReconciliationOption?> ReconciliationOption { get; set; }
        public SettableValue<Guid?> ReconciliationFieldId { get; set; }
        /// <summary>
        /// Takes the input ExternalValueModel, which the light view returns as ExternalValueDto.
        /// </summary>
        public SettableValue<ExternalValueModel> ExternalValue { get; set; }
        public SettableValue<ReconciliationStatus?> ExternalReconciliationStatus { get; set; }
    }
}
