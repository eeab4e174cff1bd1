/*
 * Editable binder field properties. The create model adds BinderTypeId, and BinderFieldDto adds Id
 * and BinderTypeId.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldUpdateModel
    {
        public string Name { get; set; }
        public string NamedRange { get; set; }
        public string GroupName { get; set; }
        public string OrderCode { get; set; }
        public BinderFieldValueType ValueType { get; set; }
    }
}
