/*
 * Identifies an exported record's worksheet by id, sheet name and template id, along with its
 * deleted flag.
 */
namespace Workpapers.Next.DTOs.Export
{
    public class ExportWorksheetDto
    {
        public Guid Id { get; set; }
        public string SheetName { get; set; }
        public string WorkpaperRecordTemplateId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
