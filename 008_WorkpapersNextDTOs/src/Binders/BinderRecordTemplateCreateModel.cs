/*
 * Adds the optional owners of a record template: a record template set, a binder type or a binder
 * template.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderRecordTemplateCreateModel : BinderRecordTemplateUpdateModel
    {
        public Guid? BinderTypeRecordTemplateSetId { get; set; }
        public Guid? BinderTypeId { get; set; }
        public Guid? BinderTemplateId { get; set; }
    }
}
