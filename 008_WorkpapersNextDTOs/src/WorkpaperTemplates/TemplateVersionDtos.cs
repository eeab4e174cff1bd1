/*
 * Template version views and input models. TemplateVersionLightDto is the base, extended with
 * either the uploader or a storage path, and TemplateVersionCreateModel extends
 * TemplateVersionUpdateModel with an optional template id.
 */
using System;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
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
        public UserLightDto UploadedBy { get; set; }
    }

    public class TemplateVersionWithStoragePathDto : TemplateVersionLightDto
    {
        public string StoragePath { get; set; }
    }

    public class TemplateVersionUpdateModel
    {
        public Guid? UploadedById { get; set; }
        public bool Active { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// This sits alongside HasNewFile as an independent flag, and nothing here ties the two
        /// together.
        /// </summary>
        public UploadedFileDto FileUploaded { get; set; }
        public bool HasNewFile { get; set; }
    }

    public class TemplateVersionCreateModel : TemplateVersionUpdateModel
    {
        public Guid? TemplateId { get; set; }
    }
}
