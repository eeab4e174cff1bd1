/*
 * The update input holds the period type, end date and tax year. The create input adds an optional
 * record template id and a version to create along with the template.
 */
using Workpapers.Next.DTOs.Enums;
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class TemplateUpdateModel
    {
        public PeriodType PeriodType { get; set; }     
                                            
        public DateTime? EndDate { get; set; }
                                             
        public int? TaxYear { get; set; }
    }

    public class TemplateCreateModel: TemplateUpdateModel
    {
        public Guid? WorkpaperRecordTemplateId { get; set; }
        public TemplateVersionCreateModel TemplateVersion { get; set; }
    }
}
