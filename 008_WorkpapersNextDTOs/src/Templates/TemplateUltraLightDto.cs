/*
 * Three template shapes share one base that holds ids, the period type and an optional end date
 * and tax year. The light form adds the active version. The storage form adds the versions
 * together with their storage paths.
 */
using Workpapers.Next.DTOs.Enums;
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class TemplateUltraLightDto
    {
        /// <summary>
        /// This read-only alias always returns WorkpaperRecordTemplateId, so setting that property
        /// changes both values.
        /// </summary>
        public Guid WorkpaperTemplateId => WorkpaperRecordTemplateId;
        public Guid WorkpaperRecordTemplateId { get; set; }
        public Guid Id { get; set; }
        public PeriodType PeriodType { get; set; }            
                                             
        public DateTime? EndDate { get; set; }
                                             
        public int? TaxYear { get; set; }
    }

    public class TemplateLightDto : TemplateUltraLightDto
    {
        public TemplateVersionLightDto ActiveVersion { get; set; }
    }

    public class TemplateWithStoragePathDto : TemplateUltraLightDto
    {
        public System.Collections.Generic.List<TemplateVersionWithStoragePathDto> Versions { get; set; }
    }
}
