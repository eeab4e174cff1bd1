/*
 * Describes one binder field defined for a binder type: its name, named range, group and order
 * codes, and the kind of value it holds.
 */
using System;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldDto
    {
        public Guid Id { get; set; }
        public Guid BinderTypeId { get; set; }
        public string Name { get; set; }
        public string NamedRange { get; set; }
        public string GroupName { get; set; }
        public string OrderCode { get; set; }
        public BinderFieldValueType ValueType { get; set; }
    }
}
