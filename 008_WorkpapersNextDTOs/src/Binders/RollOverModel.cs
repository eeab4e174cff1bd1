/*
 * Names a binder and an optional rollover binder id, with a document URL or uploaded file and a
 * setup-wizard flag that defaults to false.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class RollOverModel
    {
        public Guid BinderId { get; set; }
        public Guid? RollOverBinderId { get; set; }
        public string DocumentUrl { get; set; }
        public UploadedFileDto UploadedFile { get; set; }
        public bool FromSetupWizard { get; set; } = false;
    }
}
