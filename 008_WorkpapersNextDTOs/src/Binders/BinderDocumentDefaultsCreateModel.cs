/*
 * Adds an optional binder type id to the job type and document mapping ids of the update model.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderDocumentDefaultsCreateModel : BinderDocumentDefaultsUpdateModel
    {
        public Guid? BinderTypeId { get; set; }
    }
}
