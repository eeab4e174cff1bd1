/*
 * One worksheet, given by id and name, with its range data.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Binders
{
    public class RollOverSheetDataDto
    {
        public string WorksheetId { get; set; }
        public string WorksheetName { get; set; }

        public IEnumerable<RollOverRangeDataDto> Ranges { get; set; }
    }
}
