/*
 * Tax values for a binder, each located by a sheet name and a range name and holding a nullable
 * double.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.Tax
{
    public class BinderTaxDataDto
    {
        public List<TaxValueDto> TaxValues { get; set; }
    }

    public class TaxValueDto
    {
        public string SheetName { get; set; }
        public string RangeName { get; set; }
        public double? Value { get; set; }
    }
}
