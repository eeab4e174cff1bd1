/*
 * Template version shapes. The light form has ids, the version number, the active flag, notes and
 * the created and updated dates. One subclass adds the user who uploaded the version, and another
 * adds its storage path.
 */
using Workpapers.Next.DTOs.Users;
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class TemplateVersionLightDto
    {
        public Guid Id { get; set; }

        public Guid TemplateId { get; set; }

        public int Version { get; set; }

        public bool Active { get; set; }

        public string Notes { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
    }

    public class TemplateVersionDto : TemplateVersionLightDto
    {
        public UserUltraLightDto UploadedBy { get; set; }
    }

    public class TemplateVersionWithStoragePathDto: TemplateVersionLightDto
    {
        public string StoragePath { get; set; }
    }
}
