/*
 * Read view of a template section: title, code, description, display flags, sort order, and the
 * categories, entity types and jurisdictions it lists.
 */
using System;
using System.Collections.Generic;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTemplateSectionDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool HideIfConnected { get; set; }
        public bool IsCategoryList { get; set; }
        public int SortOrder { get; set; }
        public List<TemplateCategory> Categories { get; set; }
        public List<EntityType> EntityTypes { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
    }
}
