/*
 * A light record view with a summary of its linked source account attached.
 */
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class LinkedWorkpaperRecordDto : WorkpaperRecordLightDto
    {
        public SourceAccountLightDto SourceAccount { get; set; }
    }
}
