/*
 * Usage event named AutoInsertRemoveSuggestion, built from one auto-insert record in a session:
 * its mode, source, template id, destination type and title, plus the product id and section.
 */
using System;

using Workpapers.Next.Common;
using Workpapers.Next.Utilities.AutoInserts.Model;

namespace Workpapers.Next.Utilities.Reporting
{
    public class AutoInsertRemoveSuggestionEvent : ReportEventBase
    {
        public Guid SessionId { get; set; }
        public AutoInsertMode InsertMode;
        public AutoInsertRecord Record { get; set; }
        public AutoInsertSource Source { get; }
        public Guid? WorkpaperId { get; set; }
        public WorkpaperType Type { get; set; }
        public string Title { get; set; }
        public int ExcelProductId { get; set; }
        public string Section { get; set; }

        /// <summary>
        /// record and its DestinationRecord must not be null; section may be null, which leaves
        /// Section null.
        /// </summary>
        public AutoInsertRemoveSuggestionEvent(Guid sessionId, int productId, AutoInsertRecord record, AutoInsertAccount account = null, AutoInsertSection section = null) 
            : base("AutoInsertRemoveSuggestion")
        {
            SessionId = sessionId;
            InsertMode = record.InsertMode;
            Source = record.Source;
            // Set only when the record's Template is a WorkpaperRecordTemplateUltraLightDto; any
            // other template, or none, leaves it null.
            WorkpaperId = (record.Template as DTOs.Templates.WorkpaperRecordTemplateUltraLightDto)?.Id;
            Type = record.DestinationRecord.WPType;
            Title = record.DestinationRecord.Title;
            ExcelProductId = productId;
            Section = section?.Section;
        }
    }
}
