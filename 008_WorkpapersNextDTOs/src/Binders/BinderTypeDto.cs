/*
 * Binder type views. The light view holds id, name and reporting year type, and the full view adds
 * a description.
 */
using System;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTypeDto: BinderTypeLightDto
    {
        public string Description { get; set; }
    }

    public class BinderTypeLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ReportingYearType ReportingYearType { get; set; }
    }
}
