/*
 * Editable field properties plus the binder type the new field belongs to.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldCreateModel : BinderFieldUpdateModel
    {
        public Guid BinderTypeId { get; set; }
    }
}
