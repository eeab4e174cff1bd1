/*
 * Carries one accounting file's id, name, description and URI, tagged with a workpaper entity type
 * and an entity type that may be absent.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
    public class AccountingFileDto
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string FileDescription { get; set; }
        public string Uri { get; set; }
        public WorkpaperEntityType WorkpaperEntityType { get; set; }
        public EntityType? EntityType { get; set; }
    }
}
