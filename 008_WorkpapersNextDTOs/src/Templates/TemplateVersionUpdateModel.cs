using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Templates
{
    /// <summary>
    /// Payload for changing a template version; the file reference and the new-file flag are read
    /// together to tell whether the stored document is kept or replaced.
    /// </summary>
    public class TemplateVersionUpdateModel
    {
        public Guid? UploadedById { get; set; }

        public bool Active { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Used for existing TemplateVersions
        /// </summary>
        public UploadedFileDto FileUploaded { get; set; }

        
        // Used for new word doc updates
        public bool HasNewFile { get; set; }

        // Only used for new template
        public List<DefaultReconciliationFieldCreateModel> DefaultReconciliationFields { get; set; }
    }

    /// <summary>
    /// Adds the owning template id to the update shape; it is nullable, so a create request may
    /// arrive without it.
    /// </summary>
    public class TemplateVersionCreateModel : TemplateVersionUpdateModel
    {

        public Guid? TemplateId { get; set; }
    }
}
