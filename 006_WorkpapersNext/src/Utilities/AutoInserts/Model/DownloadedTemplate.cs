/*
 * Holds one requested template id, plus the temporary file path and details filled in once its
 * download succeeds.
 */
using System;
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class DownloadedTemplate
    {
        public Guid Id { get; set; }
        
        public string Path { get; set; }
        public WorkpaperRecordTemplateV2Dto Template { get; set; }
    }
}
