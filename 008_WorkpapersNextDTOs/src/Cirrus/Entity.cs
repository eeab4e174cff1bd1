/*
 * Entity belonging to a client, with its code, legal name, Abn and an optional entity type.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Cirrus {
    public class Entity {

        public Guid Id { get; set; }

        public Client Client { get; set; }

        public string Code { get; set; }

        public string LegalName { get; set; }

        public string Abn { get; set; }

        public EntityType? EntityTypeId { get; set; }

    }
}
