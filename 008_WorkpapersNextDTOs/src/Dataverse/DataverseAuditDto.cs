/*
 * Carries an id, an optional Dataverse id and a version number for audit records.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Dataverse
{
    public class DataverseAuditDto
    {
        public Guid Id { get; set; }
        public Guid? DataverseId { get; set; }
        public int DataverseVersion { get; set; }
    }
}
