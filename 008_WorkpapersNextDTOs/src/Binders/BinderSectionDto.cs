/*
 * Read view of one binder section: title, description, code, owning binder, sort order, template
 * categories, the category-list flag and the custom flag.
 */
using System;
using System.Collections.Generic;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderSectionDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }
        public Guid BinderId { get; set; }
        public int SortOrder { get; set; }
        public List<TemplateCategory> Categories { get; set; }
        public bool IsCategoryList { get; set; }
        public bool IsCustom { get; set; }
    }
}
