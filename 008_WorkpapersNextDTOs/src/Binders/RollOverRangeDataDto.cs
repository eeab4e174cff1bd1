/*
 * One named range with its address and its values as a nested sequence of strings.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Binders
{
    public class RollOverRangeDataDto
    {
        public string RangeName { get; set; }
        public string Address { get; set; }
        public IEnumerable<IEnumerable<string>> Value { get; set; }
    }
}
