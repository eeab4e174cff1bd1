/*
 * Adds the owning binder, the position and the custom flag to the editable section fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderSectionCreateModel: BinderSectionUpdateModel
    {
        public Guid BinderId { get; set; }
        public int SortOrder { get; set; }
        public bool IsCustom { get; set; }
    }
}
