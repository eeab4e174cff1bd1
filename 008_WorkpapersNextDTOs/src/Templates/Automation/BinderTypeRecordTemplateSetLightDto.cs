/*
 * Identifies a binder type's record template set by Id and BinderTypeId, with a master flag, a
 * switch for inherited templates and a list of excluded Guids.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates.Automation
{
    public class BinderTypeRecordTemplateSetLightDto
    {
        public Guid Id { get; set; }

        public bool IsMaster { get; set; }

        public Guid BinderTypeId { get; set; }

        public bool IgnoreInheritedRecordTemplates { get; set; }

        public List<Guid> Exclusions { get; set; }
    }
}
