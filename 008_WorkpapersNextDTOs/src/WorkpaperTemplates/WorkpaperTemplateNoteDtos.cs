/*
 * Workpaper template note views and input models. WorkpaperTemplateNoteCreateModel extends the
 * update model with non-nullable template and creating-user ids, and WorkpaperTemplateUpdateModel
 * carries a list of these create models. The view's Id is required while the update model's Id is
 * nullable.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.WorkpaperTemplates
{
    public class WorkpaperTemplateNoteDto
    {
        public Guid Id { get; set; }
        public Guid WorkpaperTemplateId { get; set; }
        public WorkpaperTemplateNoteType Type { get; set; }
        public string Notes { get; set; }
        public UserLightDto CreatedBy { get; set; }
        public WorkpaperTemplateNoteStatus Status { get; set; }
        /// <summary>
        /// This is nullable, so null means no implemented version is recorded.
        /// </summary>
        public int? ImplementedVersion { get; set; }
        public DateTime StatusChangedDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
    public class WorkpaperTemplateNoteUpdateModel
    {
        public Guid? Id { get; set; }
        public WorkpaperTemplateNoteType Type { get; set; }
        public string Notes { get; set; }
        public int? ImplementedVersion { get; set; }
        /// <summary>
        /// Both enums have a zero member, so an unset Status reads as Pending and an unset Type
        /// reads as Feedback.
        /// </summary>
        public WorkpaperTemplateNoteStatus Status { get; set; }
    }
    public class WorkpaperTemplateNoteCreateModel : WorkpaperTemplateNoteUpdateModel
    {
        public Guid WorkpaperTemplateId { get; set; }
        public Guid CreatedByUserId { get; set; }
    }
}
