/*
 * Adds the template to build the binder from, plus optional rollover details, to the inherited
 * binder security and update fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderCreateModel: BinderSecurityModel
    {
        public Guid BinderTemplateId { get; set; }
        public RollOverModel RolloverModel { get; set; }
    }
}
