/*
 * Extends the light record template set with its full list of binder record templates, each one a
 * BinderRecordTemplateDto.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    public class BinderTypeRecordTemplateSetDto : BinderTypeRecordTemplateSetLightDto
    {
        public List<BinderRecordTemplateDto> BinderRecordTemplates { get; set; }
    }
}
