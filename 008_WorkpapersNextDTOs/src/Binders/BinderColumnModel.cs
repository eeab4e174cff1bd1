/*
 * Column settings sent from the client; unlike the returned column it has an optional Id and a
 * SourceId, and carries no data id, group flag, import time or derived percentage flag.
 */
using System;
using Workpapers.Next.DTOs.Binders.Columns;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    /// <summary>
    /// Model for updates sent from the client.
    /// </summary>
    public class BinderColumnModel
    {
        /// <summary>
        /// Nullable, so an entry may arrive without an Id.
        /// </summary>
        public Guid? Id { get; set; }

        public Guid BinderId { get; set; }

        public Guid SourceId { get; set; }

        public Guid? DatasetId { get; set; }


        public string Header { get; set; }

        public bool IsPrimary { get; set; }

        public ColumnType ColumnType { get; set; }

        public ColumnCalculationType? CalculationType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int SortOrder { get; set; }

        public bool SplitAdjustmentJournals { get; set; }

        public ConsolidationMode? ConsolidationMode { get; set; }
    }
}
