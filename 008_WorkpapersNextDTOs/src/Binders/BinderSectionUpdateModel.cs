/*
 * Editable section fields. HideIfConnected is accepted here but does not appear on
 * BinderSectionDto.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderSectionUpdateModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }

        public bool HideIfConnected { get; set; }
        public bool IsCategoryList { get; set; }
        public List<TemplateCategory> Categories { get; set; }
    }
}
