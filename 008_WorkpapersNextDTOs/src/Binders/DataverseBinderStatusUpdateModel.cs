/*
 * Pairs a list of binder ids with a single Dataverse status id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class DataverseBinderStatusUpdateModel
    {
        public List<Guid> BinderIds { get; set; } 
        public Guid DataverseStatusId { get; set; }
    }
}
