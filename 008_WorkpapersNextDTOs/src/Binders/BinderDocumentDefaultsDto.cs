/*
 * Returns document defaults for a binder type: a Dataverse job type and two DocumentMapping
 * objects. One mapping is for binder documents and one is for source documents, and each names a
 * status, a cabinet and an optional document type.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderDocumentDefaultsDto
    {
        public Guid Id { get; set; }
        public Guid? BinderTypeId { get; set; }
        public BinderTypeLightDto BinderType { get; set; }
        public Guid? DataverseJobTypeId { get; set; }

        public DocumentMapping BinderDocumentMapping { get; set; }
        public DocumentMapping SourceDocumentMapping { get; set; }
    }

    public class DocumentMapping
    {
        public Guid DocumentStatusId { get; set; }
        public Guid CabinetId { get; set; }
        public Guid? DocumentTypeId { get; set; }
    }

    /// <summary>
    /// Template-level variant that holds only the job type and the source mapping ids, all
    /// nullable.
    /// </summary>
    public class BinderTemplateDocumentDefaultsDto
    {
        public Guid? DataverseJobTypeId { get; set; }
        public Guid? SourceDataverseCabinetId { get; set; }
        public Guid? SourceDataverseDocumentTypeId { get; set; }
        public Guid? SourceDataverseDocumentStatusId { get; set; }
    }
}
