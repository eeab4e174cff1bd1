/*
 * Represents one binder section in an export together with its workpaper records; a section whose
 * Id is Guid.Empty is treated as the general section.
 */
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportBinderSectionDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Code "A1" with Title "Cash" gives "A1 - Cash"; a blank Code gives the Title alone.
        /// </summary>
        public string DisplayName => string.IsNullOrWhiteSpace(Code) ? Title : Code + " - " + Title;
        public bool HasRecordsWithNotesOrQueries => WorkpaperRecords.Any(r => r.HasInternalNotes || r.HasClientQueries);
        public bool IsGeneralSection => Id == Guid.Empty;
        public List<ExportWorkpaperRecordDto> WorkpaperRecords { get; set; } = new List<ExportWorkpaperRecordDto>();
    }
}
