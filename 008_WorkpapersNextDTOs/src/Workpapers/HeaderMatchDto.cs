/*
 * Describes what a header is matched to, which can be a master, source or standard account. Each
 * target is held both as an id and as a light object. In JSON only the objects appear, and only
 * when they are non-null.
 */
using System;
using System.Text.Json.Serialization;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class HeaderMatchDto
    {
        /// <summary>
        /// The id fields are never serialised. HeaderMatchModel's constructor reads the Id from
        /// each nested object rather than from these fields.
        /// </summary>
        [JsonIgnore]
        public int? MasterAccountId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public MasterAccountLightDto MasterAccount { get; set; }

        [JsonIgnore]
        public Guid? SourceAccountId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SourceAccountLightDto SourceAccount { get; set; }

        [JsonIgnore]
        public Guid? StandardAccountId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public StandardAccountLightDto StandardAccount { get; set; }
    }
}
