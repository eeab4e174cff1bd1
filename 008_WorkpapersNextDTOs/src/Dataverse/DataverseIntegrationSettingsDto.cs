/*
 * Describes one integration entry: its id and API type, three optional option enums that are null
 * when unset, and cabinet and external firm id strings.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseIntegrationSettingsDto
    {
        public Guid Id { get; set; }
        public DataverseApiType ApiType { get; set; }
        public DataverseDocumentAction? DocumentAction { get; set; }
        public DataverseClientSearchOption? ClientSearchOption { get; set; }
        public DataverseBinderLinkOption? BinderLinkOption { get; set; }
        public string DefaultCabinet { get; set; }
        public string BinderExportCabinet { get; set; }
        public string ExternalFirmId { get; set; }
    }
}
