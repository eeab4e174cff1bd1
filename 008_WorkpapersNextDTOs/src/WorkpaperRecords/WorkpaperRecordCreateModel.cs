/*
 * Create input for a workpaper record. It extends the partial update model with the binder,
 * template, hyperlinks, mode and optional rollover details. The rollover model holds at most one
 * sheet source, either a record template id or a stored sheet name, and each setter clears the
 * other. Both setters need RollOverOriginalWorksheetId to be set first, or they throw
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class WorkpaperRecordCreateModel : WorkpaperRecordUpdateModel
    {
        /// <summary>
        /// Required Binder Id
        /// </summary>
        public Guid BinderId { get; set; }

        /// <summary>
        /// Workpaper record template id.
        /// </summary>
        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid? WorkpaperRecordTemplateId { get; set; }

        /// <summary>
        /// Example: a rollover template A and a record template B give A. With no rollover details,
        /// or with a null rollover template, the result is B.
        /// </summary>
        public Guid? WorksheetTemplateId => RolloverDetails?.SheetRecordTemplateId ?? WorkpaperRecordTemplateId;
        public string ActiveNamedRange { get; set; }

        /// <summary>
        /// Record hyperlinks.
        /// </summary>
        public List<HyperlinkCreateModel> Hyperlinks { get; set; }

        /// <summary>
        /// Record mode (manual or NamedRange).
        /// </summary>
        public WorkpaperRecordMode WorkpaperRecordMode { get; set; }


        /// <summary>
        /// True whenever rollover details are present, even when neither sheet source is set.
        /// </summary>
        public bool IsRolledOver => RolloverDetails != null;




        public WorkpaperRecordRolloverModel RolloverDetails { get; set; }

        //Used only on create from proposal process
        public Guid? ProposedItemId { get; set; }
    }



    public class WorkpaperRecordRolloverModel
    {
        public string IndexRowId { get; set; }
        public Guid? RollOverOriginalWorkpaperRecordId { get; set; }
        public Guid? RollOverRecordId { get; set; }
        public string RollOverOriginalWorksheetId { get; set; }

        /// <summary>
        /// True only after SetStoredSheet is called with a non-null name. SetTemplateSheet and
        /// ClearSheetForLinking make it false again.
        /// </summary>
        public bool UseStoredSheet => StoredRolloverBinderSheetName != null;

        /// <summary>
        /// Applicable when creating workpaper record from record template or when creating manually
        /// </summary>
        public Guid? SheetRecordTemplateId { get; private set; }

        /// <summary>
        /// Applicable when rolling over after upload
        /// </summary>
        public string StoredRolloverBinderSheetName { get; private set; }

        /// <summary>
        /// Accepts a null template id, which leaves the model with no sheet source.
        /// </summary>
        public void SetTemplateSheet(Guid? recordTemplateId)
        {
            if(RollOverOriginalWorksheetId == null)
                throw new ArgumentException("Cannot set record template Id if there is no roll over worksheet id.");
            SheetRecordTemplateId = recordTemplateId;
            StoredRolloverBinderSheetName = null;
        }

        public void SetStoredSheet(string name)
        {
            if (RollOverOriginalWorksheetId == null)
                throw new ArgumentException("Cannot set stored sheet name if there is no roll over worksheet id.");
            SheetRecordTemplateId = null;
            StoredRolloverBinderSheetName = name;
        }

        /// <summary>
        /// Clears both sources without checking the worksheet id, so it works on any rollover
        /// model.
        /// </summary>
        public void ClearSheetForLinking()
        {
            SheetRecordTemplateId = null;
            StoredRolloverBinderSheetName = null;
        }
    }
}
