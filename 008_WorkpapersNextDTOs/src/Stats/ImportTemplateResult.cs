/*
 * Holds one row of template import counts, naming the template and the firm by name and Guid, with
 * a nullable count, product id and firm-template flag.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class ImportTemplateResult
    {
        public int? Count { get; set; }

        public string TemplateName { get; set; }

        public int? ProductId { get; set; }

        public bool? IsFirmTemplate { get; set; }

        public string FirmName { get; set; }

        public Guid FirmId { get; set; }

        public Guid WorkpaperTemplateId { get; set; }
    }
}
