/*
 * Carries changes to a set: record templates given as create models, the switch for inherited
 * templates and a list of excluded Guids.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Binders;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    public class BinderTypeRecordTemplateSetUpdateModel
    {
        public List<BinderRecordTemplateCreateModel> BinderRecordTemplates { get; set; }

        public bool IgnoreInheritedRecordTemplates { get; set; }

        public List<Guid> Exclusions { get; set; }
    }
}
