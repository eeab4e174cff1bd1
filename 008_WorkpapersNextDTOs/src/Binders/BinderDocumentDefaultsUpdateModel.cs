/*
 * Input for document defaults that flattens the two DocumentMapping objects of
 * BinderDocumentDefaultsDto into ids prefixed Binder and Source.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderDocumentDefaultsUpdateModel
    {
        public Guid? DataverseJobTypeId { get; set; }

        /// <summary>
        /// Status and cabinet ids are non-nullable Guids, so an omitted value arrives as
        /// Guid.Empty. Only the job type and document type ids can be null.
        /// </summary>
        public Guid BinderDataverseDocumentStatusId { get; set; }
        public Guid BinderDataverseCabinetId { get; set; }
        public Guid? BinderDataverseDocumentTypeId { get; set; }

        public Guid SourceDataverseDocumentStatusId { get; set; }
        public Guid SourceDataverseCabinetId { get; set; }
        public Guid? SourceDataverseDocumentTypeId { get; set; }
    }
}
