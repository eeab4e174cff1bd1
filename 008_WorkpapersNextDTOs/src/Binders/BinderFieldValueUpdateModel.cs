/*
 * Sets one field's value by field id; the value is a string whatever the field's ValueType is.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldValueUpdateModel
    {
        public Guid BinderFieldId { get; set; }
        public string Value { get; set; }
    }
}
