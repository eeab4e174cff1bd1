/*
 * Input for editing a binder. Nearly every scalar is wrapped in SettableValue, while Detail,
 * Fields and Columns are plain references. BinderSecurityModel extends it, and BinderCreateModel
 * and BulkBinderUpdateModel build on that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderUpdateModel
    {
        public SettableValue<Guid> BinderTypeId { get; set; }
        public SettableValue<Guid?> JobTypeId { get; set; }
        public SettableValue<Guid> StatusId { get; set; }
        public SettableValue<Guid> ClientId { get; set; }
        public SettableValue<Guid?> SourceId { get; set; }
        public SettableValue<Guid?> ExportSourceId { get; set; }
        public SettableValue<Guid?> ExternalReportingSystemId { get; set; }
        public SettableValue<string> Name { get; set; }
        public SettableValue<string> Description { get; set; }
        public SettableValue<string> LastKnownPath { get; set; }
        public SettableValue<DateTime?> StartDate { get; set; }
        /// <summary>
        /// EndDate is non-nullable inside its wrapper while StartDate is DateTime?, matching
        /// BinderUltraLightDto.
        /// </summary>
        public SettableValue<DateTime> EndDate { get; set; }
        public SettableValue<int> Version { get; set; }
        /// <summary>
        /// These explicit null initializers give the same value reference types already default to.
        /// </summary>
        public BinderDetailModel Detail { get; set; } = null;
        public List<BinderFieldValueUpdateModel> Fields { get; set; } = null;
        public List<BinderColumnModel> Columns { get; set; }
        public SettableValue<StorageState> StorageState { get; set; }
        public SettableValue<Guid?> StoredDocumentId { get; set; }
        public SettableValue<string> StoredHyperlink { get; set; }
        /// <summary>
        /// These two match the Jurisdiction and SetupWizardStatus properties of BinderLightDto.
        /// </summary>
        public SettableValue<Jurisdiction> Jurisdiction { get; set; }
        public SettableValue<BinderSetupWizardStatus?> SetupWizardStatus { get; set; }
    }
}
