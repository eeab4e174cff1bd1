/*
 * Carries the options for one binder export: which binder, which content groups to include, and
 * the user's timezone given both as an offset and as a name.
 */
namespace Workpapers.Next.DTOs.Export
{
    public class BinderExportParamsDto
    {
        public Guid BinderId { get; set; }
        public bool IncludeDocumentsInZip { get; set; }
        public bool IncludeBinderFile { get; set; }
        public bool IncludeInternalNotes { get; set; }
        public bool IncludeClientQueries { get; set; }
        public bool IncludeChecklists { get; set; }
        public bool IncludeJournals { get; set; }
        public bool IncludeAuditLogs { get; set; }

        public int UserTimezoneOffset { get; set; }
        
        public string UserTimezone { get; set; }
    }
}
