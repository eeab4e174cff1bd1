/*
 * Report template record: name, optional firm, storage path, version and optional default flag;
 * IsFirmReportTemplate is stored separately rather than derived from FirmId.
 */
using System;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class ReportTemplate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid? FirmId { get; set; }
        public string StoragePath { get; set; }
        public bool IsFirmReportTemplate { get; set; }
        public int Version { get; set; }
        public bool? IsDefault { get; set; }

    }
}
