/*
 * Extends the template DTO with a path, a fallback id, and the default title and sheet name that a
 * new workpaper gets.
 */
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Workpapers;
using Newtonsoft.Json;

namespace Workpapers.Next.Model
{
    public class WorkpaperTemplateDetailed : WorkpaperRecordTemplateV2Dto
    {
        private string _templateId;
        public string TemplatePath { get; set; }

        public string TemplateId
        {
            // Id wins whenever it holds a non-default value. The assigned id is used only
            // otherwise.
            get => Id == default ? _templateId : $"{Id}";
            set => _templateId = value;
        }
        
        public string TemplateTypeDisplay => IsFirm ? "Firm" : "IxsaLia";

        public string DefaultTitle => PrependReference(Title) ? $"{Reference} {Title}" : Title;

        public string DefaultWorksheetName => PrependReference(ShortName) ? $"{Reference} {ShortName}" : ShortName;

        /// <summary>
        /// With Reference "A1", "Cash" becomes "A1 Cash", while "A1 Cash" is left unchanged.
        /// </summary>
        private bool PrependReference(string text) => !string.IsNullOrWhiteSpace(Reference) && !text.StartsWith($"{Reference} ");

        /// <summary>
        /// Converts by a JSON round trip, so only properties that serialize are carried over.
        /// </summary>
        public static WorkpaperTemplateDetailed Cast(WorkpaperRecordTemplateV2Dto template)
        {
            return JsonConvert.DeserializeObject<WorkpaperTemplateDetailed>(
                JsonConvert.SerializeObject(template)
            );
        }

        public override string ToString()
        {
            return $"TemplateWorksheet {Title}(Id: {TemplateId})";
        }
    }
}
