/*
 * Describes an uploaded file's name, size and storage location, and derives its extension and full
 * path from them.
 */
using System.Linq;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs
{
    public class UploadedFileDto : FileMetaData
    {
        public UploadFolder? Folder { get; set; }
        public string UploadPath { get; set; }

        public string FullPath
        {
            // With no folder the result is UploadPath alone. Otherwise the text from
            // Folder.GetDescription() is prefixed with a slash, so that text "docs" and path
            // "a.pdf" give "docs/a.pdf".
            get => !Folder.HasValue ? UploadPath : Folder.GetDescription() + "/" + UploadPath;
        }
    }

    public class FileMetaData
    {
        public string FileName { get; set; }
        public long? FileSize { get; set; }

        public string Extension
        {
            // Returns the text after the last dot: "report.final.xlsx" gives "xlsx". A name with
            // no dot returns the whole name, and a null name gives null.
            get => FileName?.Split('.').LastOrDefault();
        }
    }
}
