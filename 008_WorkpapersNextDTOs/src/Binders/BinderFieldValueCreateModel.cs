/*
 * Adds the target binder id to a field id and value pair.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldValueCreateModel : BinderFieldValueUpdateModel
    {
        public Guid BinderId { get; set; }
    }
}
