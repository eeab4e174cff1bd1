/*
 * Describes one worksheet to be added to the index, either rolled over from a prior-year record or
 * suggested for an account from a template. It holds the prior-year ImportRecord, if there is one,
 * and the DestinationRecord to be written. From these and the chosen template it works out how the
 * sheet will be created.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.AutoInsert;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class AutoInsertRecord
    {
        public AutoInsertSource Source { get; }
        public WorkpaperRecord ImportRecord { get; protected set; }
        public WorkpaperRecord DestinationRecord { get; protected set; }

        private WorkpaperTemplateDetailed _template;
        /// <summary>
        /// Setting a template also writes its TemplateId into DestinationRecord, so
        /// DestinationRecord must be assigned first; setting null clears it.
        /// </summary>
        public WorkpaperTemplateDetailed Template { get => _template;
            set
            {
                _template = value;
                DestinationRecord.Template = value?.TemplateId;
            }
        }

        public string Ref { get; set; }

        public bool IsRollOver => ImportRecord != null;
        
        public bool CanDownloadTemplate { get; set; }
        public bool DownloadTemplate { get; set; }

        /// <summary>
        /// Checks in order. Standalone destinations come first. Prior-year worksheets are copied
        /// when no template is chosen or it is not to be downloaded, and rolled into an existing
        /// sheet when Ref is set. Otherwise a template is required. Example: a prior-year worksheet
        /// with a template, DownloadTemplate set and no Ref falls through to
        /// InsertSheetFromTemplate.
        /// </summary>
        public AutoInsertMode InsertMode
        {
            get
            {
                if (DestinationRecord.WPType.IsOfType(ReferenceType.Standalone))
                    return AutoInsertMode.InsertStandalone;

                if (ImportRecord?.WPType.IsOfType(ReferenceType.Worksheet) == true)
                {
                    if (Template == null || !DownloadTemplate) return AutoInsertMode.CopySheetFromPriorYear;
                    if (Ref != null) return AutoInsertMode.RolloverIntoExistingSheet;
                }

                if (Template == null)
                    return AutoInsertMode.Error;
                
                return AutoInsertMode.InsertSheetFromTemplate;
            }
        }

        /// <summary>
        /// For subclasses that set the records through the protected setters.
        /// </summary>
        protected AutoInsertRecord() {}
        
        /// <summary>
        /// Builds a rollover record from an opening-balance index row; trial balance accounts and
        /// totals throw. Standalone types get a fresh Guid as their Ref, and others get none. Links
        /// come from the destination index for the import record's section.
        /// </summary>
        public AutoInsertRecord(WorkpaperRecord importRecord, Worksheet destinationIndex, WorkbookConfig config)
        {
            if (importRecord.IsTrialBalanceAccount)
                throw new ArgumentException("Cannot create rollover record for a trial balance account or total.");

            Source = AutoInsertSource.OpeningBalance;
            ImportRecord = importRecord;
            DestinationRecord = new WorkpaperRecord
            {
                Commands = importRecord.Commands, WPType = importRecord.WPType,
                Ref = importRecord.WPType.GetRefFromType() == ReferenceType.Standalone ? Guid.NewGuid().ToString() : null,
                Template = importRecord.Template, Mode = importRecord.Mode, SortId = importRecord.SortId,
                RollOver = importRecord.RollOver,
                Links = destinationIndex.GetLinksText(importRecord.Section)
            };
            
            DestinationRecord.SetTitle(config.ApplicationType.Mode, importRecord.VisibleTitle);
        }
        
        public AutoInsertRecord(AutoInsertAccount account, WorkpaperTemplateDetailed template, Worksheet destinationIndex, WorkbookConfig config, AutoInsertSuggestionSource suggestion)
        {
            // Suggestions from the AI source are marked AutoInsertAi; all others are marked
            // AutoInsertRule.
            Source = suggestion == AutoInsertSuggestionSource.ArtificialIntelligence ? AutoInsertSource.AutoInsertAi : AutoInsertSource.AutoInsertRule;
            // The Mode of "Add" plus section is the same marker findLastRowInSection looks for in
            // the index.
            DestinationRecord = new WorkpaperRecord
            {
                WPType = WorkpaperType.Worksheet, Mode = "Add" + account.Section, SortId = account.SortId,
                Template = template.Id.ToString(), Links = destinationIndex.GetLinksText(account.Section)
            };
            DestinationRecord.SetTitle(config.ApplicationType.Mode, template.DefaultTitle);
            // Assigned after DestinationRecord exists, since the setter writes into it.
            Template = template;
        }

        public override string ToString()
        {
            return $"Template: {Template}, Ref: {Ref}, Destination: {DestinationRecord}, Opening Balance: {ImportRecord}";
        }

    }
}
