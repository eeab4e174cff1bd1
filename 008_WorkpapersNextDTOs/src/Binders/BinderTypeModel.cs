/*
 * Input for a binder type: the fields of BinderTypeDto without the Id.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderTypeModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ReportingYearType ReportingYearType { get; set; }
    }
}
