/*
 * Links an archived record template by id to an optional replacement template. A null
 * MappedWorkpaperRecordTemplateId means no mapping has been set.
 */
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class ArchivedWorkpaperRecordTemplateMappingLightDto
    {
        public Guid Id { get; set; }

        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid WorkpaperRecordTemplateId { get; set; }

        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid? MappedWorkpaperRecordTemplateId { get; set; }
    }
}
