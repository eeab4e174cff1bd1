/*
 * Input for a template section that matches BinderTemplateSectionDto but adds a nullable Id and an
 * optional owning template id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTemplateSectionModel
    {
        /// <summary>
        /// Id is nullable, so a section can be sent without one.
        /// </summary>
        public Guid? Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }
        public bool HideIfConnected { get; set; }
        public int SortOrder { get; set; }
        public Guid? BinderTemplateId { get; set; }
        public List<TemplateCategory> Categories { get; set; }
        public List<EntityType> EntityTypes { get; set; }
        public List<Jurisdiction> Jurisdictions { get; set; }
        public bool IsCategoryList { get; set; }
    }
}
