using System;
using System.Text.Json.Serialization;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Clients
{
    /// <summary>
    /// Smallest client shape, used for parent links and lists.
    /// </summary>
    public class ClientUltraLightDto
    {
        public Guid Id { get; set; }

        public Guid DataverseId { get; set; }

        public string Code { get; set; }     // Code

        /// <summary>
        /// Properties with this attribute are left out of the JSON when null, rather than written
        /// as null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string LegalName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string GroupName { get; set; }   // if entity is in group, name of said group.  Not exposed if you're just looking at my shares
        /// <summary>
        /// Named EntityTypeId but typed as the EntityType enum.
        /// </summary>
        public EntityType EntityTypeId { get; set; }
        public bool Restricted { get; set; }
        public bool Inactive { get; set; }
        public bool IsParent { get; set; }

        /// <summary>
        /// Set when this client is a parent made only to stand for a group.
        /// </summary>
        public bool IsVirtualParent { get; set; }

    }
}
