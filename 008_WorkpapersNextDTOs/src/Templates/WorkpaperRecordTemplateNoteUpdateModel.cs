/*
 * Input models for record template notes. The update model has a nullable Id, and the create model
 * adds the template id and the id of the creating user, where the note DTO holds a CreatedBy
 * object instead.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Templates
{
    public class WorkpaperRecordTemplateNoteUpdateModel
    {
        public Guid? Id { get; set; }

        public WorkpaperRecordTemplateNoteType Type { get; set; }

        public string Notes { get; set; }

        public int? ImplementedVersion { get; set; }

        public WorkpaperRecordTemplateNoteStatus Status { get; set; }
    }

    public class WorkpaperRecordTemplateNoteCreateModel : WorkpaperRecordTemplateNoteUpdateModel
    {
        public Guid WorkpaperRecordTemplateId { get; set; }

        public Guid CreatedByUserId { get; set; }
    }
}
