/*
 * Input form of the external value source. It has the same id and name pairs and value type as
 * ExternalValueDto, but no refreshed date.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class ExternalValueModel
    {
        /// <summary>
        /// Every id here is nullable, so any part of the source may be left out.
        /// </summary>
        public Guid? BinderId { get; set; }

        public string BinderName { get; set; }
        public Guid? WorksheetId { get; set; }

        public string WorksheetName { get; set; }

        public Guid? ReconciliationFieldId { get; set; }

        public string ReconciliationFieldName { get; set; }

        public Guid? SourceAccountId { get; set; } 

        public string SourceAccountName { get; set; }

        public Guid? FileId { get; set; }

        public string FileName { get; set; }

        public Guid? DatasetId { get; set; }

        public string DatasetName { get; set; }
        public ExternalValueType? ValueType { get; set; }
    }
}
