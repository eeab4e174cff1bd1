/*
 * Extends a light workpaper record with its linked source account, worksheet and reconciliation
 * field, and derives reconciliation values and statuses from ReconciliationOption.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Worksheets;
using Workpapers.Next.DTOs.WorkpaperRecords;

namespace Workpapers.Next.DTOs.Export
{
    public class LinkedWorkpaperRecord : WorkpaperRecordLightDto
    {
        public LinkedSourceAccount SourceAccount { get; set; }
        public WorksheetLightDto Worksheet { get; set; }
        public KeyValueDto ReconciliationField { get; set; }

        public bool? IsReconciled { get; set; }

        public bool NullReconciled => !IsReconciled.HasValue;

        public bool NotFlagged => !Flag.HasValue;

        /// <summary>
        /// Field reads the linked field's value, Value and External both use ReconciliationAmount,
        /// and any other option gives null.
        /// </summary>
        public decimal? ReconciliationValue => ReconciliationOption switch
        {
            Enums.ReconciliationOption.Field => ReconciliationField?.Value,
            Enums.ReconciliationOption.Value => ReconciliationAmount,
            Enums.ReconciliationOption.External => ReconciliationAmount,
            _ => null
        };

        public bool UseReconciliationStatus => (ReconciliationOption == Enums.ReconciliationOption.Field && ReconciliationField?.Status != null) ||
                                               (ReconciliationOption == Enums.ReconciliationOption.External && ExternalReconciliationStatus != null);

        /// <summary>
        /// Under Field this reads ReconciliationField without a null check, so it needs a linked
        /// field, which a true UseReconciliationStatus ensures; every other option returns
        /// ExternalReconciliationStatus.
        /// </summary>
        public ReconciliationStatus? ReconciliationStatus => ReconciliationOption == Enums.ReconciliationOption.Field ? ReconciliationField.Status: ExternalReconciliationStatus;
        
        public bool ReconciliationValueExists => ReconciliationOption == Enums.ReconciliationOption.Field && ReconciliationField != null;

        /// <summary>
        /// Null and zero both count as no tolerance.
        /// </summary>
        public bool HasTolerance => Tolerance != null && Tolerance != 0;

        /// <summary>
        /// Same test as ReconciliationValueExists.
        /// </summary>
        public bool ReconciliationFieldExists => ReconciliationOption == Enums.ReconciliationOption.Field && ReconciliationField != null;

        public bool IsExternalReconciliationValue => ReconciliationOption == Enums.ReconciliationOption.External;
        public bool IsFieldReconciliationValue => ReconciliationOption == Enums.ReconciliationOption.Field;
    }
}
