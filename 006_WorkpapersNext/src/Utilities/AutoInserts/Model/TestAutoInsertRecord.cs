/*
 * Builds AutoInsertRecord instances without an Excel index sheet or workbook config, using the
 * protected base constructor and setters. Links are fixed to "{" and titles use trial balance
 * mode.
 */
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class TestAutoInsertRecord : AutoInsertRecord
    {
        public TestAutoInsertRecord()
        {
        }

        /// <summary>
        /// Uses one record as both import and destination, so IsRollOver is true and the given type
        /// drives InsertMode.
        /// </summary>
        public static TestAutoInsertRecord CreateOpeningBalanceStandaloneTest(WorkpaperType type, string comment)
        {
            WorkpaperRecord record = new WorkpaperRecord
            {
                WPType = type, Notes = comment
            };
            return new TestAutoInsertRecord
            {
                ImportRecord = record, DestinationRecord = record,
            };
        }
        /// <summary>
        /// Produces a LinkSheet rollover record under the section's Add marker, with the title
        /// stored in Notes.
        /// </summary>
        public static TestAutoInsertRecord CreateOpeningBalanceCopyEntirety(string sortId, string section, string title)
        {
            WorkpaperRecord record = new WorkpaperRecord
            {
                SortId = sortId, WPType = WorkpaperType.LinkSheet, Mode = "Add" + section, Notes = title, Links = "{"
            };
            return new TestAutoInsertRecord
            {
                ImportRecord = record, DestinationRecord = record,
            };
        }
        
        /// <summary>
        /// DestinationRecord is built before Template is set, because the Template setter writes
        /// into it. When rollover is set, ImportRecord becomes the same object, which makes the
        /// record a rollover.
        /// </summary>
        public TestAutoInsertRecord(string sortId, string section, WorkpaperTemplateDetailed template,
            bool rollover = false)
        {
            DestinationRecord = new WorkpaperRecord
            {
                SortId = sortId, WPType = WorkpaperType.Worksheet, Mode = "Add" + section,
                Template = template.Id.ToString(), Links = "{"
            };
            Template = template;
            DestinationRecord.SetTitle(Mode.TrialBalance, Template.DefaultTitle);
            if (rollover) ImportRecord = DestinationRecord;
        }

        /// <summary>
        /// Same as the constructor above, but with no SortId.
        /// </summary>
        public TestAutoInsertRecord(string section, WorkpaperTemplateDetailed template,
            bool rollover = false)
        {
            DestinationRecord = new WorkpaperRecord
            {
                WPType = WorkpaperType.Worksheet, Mode = "Add" + section,
                Template = template.Id.ToString(), Links = "{"
            };
            Template = template;
            DestinationRecord.SetTitle(Mode.TrialBalance, Template.DefaultTitle);
            if (rollover) ImportRecord = DestinationRecord;
        }
    }
}
