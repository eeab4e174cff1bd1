/*
 * The smallest record view: id, owning binder, title and record type. The light view, and the
 * index and full views built on it, extend this.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    /// <summary>
    /// Workpaper record.
    /// </summary>
    public class WorkpaperRecordUltraLightDto
    {
        public Guid Id { get; set; }
        public Guid BinderId { get; set; }

        public string Title { get; set; }
        public WorkpaperRecordType WorkpaperRecordType { get; set; }
    }
}
