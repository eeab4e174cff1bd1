/*
 * Describes a document in a binder export: its file details, where it can be reached, and how it
 * was written into the export zip.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportDocumentDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string FileExtension { get; set; }
        public DocumentFileType FileType { get; set; }
        public long FileSize { get; set; }
        public string ExternalHyperLink { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Whitespace-only links count as absent.
        /// </summary>
        public bool HasExternalHyperLink => !string.IsNullOrWhiteSpace(ExternalHyperLink);
        
        public string ExportedFileName { get; set; }
        public bool IncludedInZip { get; set; }
        public bool ShowIncludedInZipWarning { get; set; }
    }
}
