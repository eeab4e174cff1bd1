/*
 * Gathers the inputs for a binder's Dataverse document: binder id, name, type and end date, the
 * client, the optional role user ids, the file as raw bytes or an uploaded-file reference, the
 * document defaults, and a client-as-parent flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class DataverseCreateBinderDocumentModel
    {
        public Guid BinderId { get; set; }
        public string Name { get; set; }
        public BinderTypeLightDto BinderType { get; set; }
        public DateTime EndDate { get; set; }        
        public Guid ClientId { get; set; }        
        public Guid? PreparerId { get; set; }
        public Guid? PartnerId { get; set; }
        public Guid? ManagerId { get; set; }
        public Guid? ReviewerId { get; set; }
        public byte[] FileData { get; set; }
        public UploadedFileDto UploadedFile { get; set; }
        public BinderDocumentDefaultsDto DocumentDefaults { get; set; }
        public bool ClientAsParent { get; set; }
    }
}
