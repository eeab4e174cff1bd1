/*
 * Usage event named ImportTemplateWorksheet that identifies the template a worksheet was imported
 * from. Section, software type and entity type are added through chained Add methods, each setting
 * one value and returning the same instance.
 */
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Reporting
{
    public class ImportTemplateWorksheetEvent : ReportEventBase
    {
        public string SoftwareType { get; private set; }
        public string Section { get; private set; }
        public WorkpaperEntityType EntityType { get; private set; }

        public ImportTemplateWorksheetEvent(int productId, WorkpaperTemplateDetailed templateDetailed) : base("ImportTemplateWorksheet")
        {
            if (templateDetailed != null)
            {
                ProductId = productId;
                WorkpaperTemplateId = templateDetailed.TemplateId;
                IsFirm = templateDetailed.IsFirm;
                Name = templateDetailed.Name;
            }
            else
            {
                // With no template, the identifying properties keep their defaults and ValidEvent
                // is false, so UsageReporting does not send the event.
                ValidEvent = false;
            }
        }

        public string WorkpaperTemplateId { get; }
        public bool IsFirm { get; }
        public int ProductId { get; }
        public string Name { get; set; }

        public ImportTemplateWorksheetEvent AddAccountInfo(WorkpaperRecord record)
        {
            // record must not be null; only its Section is taken.
            Section = record.Section;

            return this;
        }

        public ImportTemplateWorksheetEvent AddSoftwareInfo(string softwareType)
        {
            SoftwareType = softwareType;
            return this;
        }

        public ImportTemplateWorksheetEvent AddEntityType(WorkpaperEntityType entityType)
        {
            EntityType = entityType;
            return this;
        }
    }
}
