/*
 * Models an entity that belongs to a Client, with its type held as a nullable EntityType.
 */
using System;

namespace Workpapers.Next.DTOs.MelrivexCirrus
{
    public class Entity
    {
        public Guid Id { get; set; }
        public Client Client { get; set; }
        public string Code { get; set; }
        public string LegalName { get; set; }
        public string Abn { get; set; }
        public EntityType? EntityTypeId { get; set; }
    }

    /// <summary>
    /// Numbering starts at 1 with no zero member, so default(EntityType) is not a named value and
    /// an unset EntityTypeId reads as null. The multi-word members carry a spaced
    /// DescriptionAttribute label; for example UnitTrust gives "Unit Trust".
    /// </summary>
    public enum EntityType
    {
        Company = 1,

        [System.ComponentModel.Description("Unit Trust")]
        UnitTrust = 2,

        [System.ComponentModel.Description("Discretionary Trust")]
        DiscretionaryTrust = 3,

        Partnership = 4,

        Individual = 5,

        [System.ComponentModel.Description("Superannuation Fund")]
        SuperannuationFund = 6,

        Association = 7,

        Unspecified = 8
    }
}
