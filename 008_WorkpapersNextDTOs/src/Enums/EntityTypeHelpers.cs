/*
 * Converts an EntityType into an EntityTypeDto for the obsolete SWP path, mapping each entity type
 * onto a broader WorkpaperEntityType.
 */
using System;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs.Enums
{
    public static class EntityTypeHelpers
    {
        [Obsolete("Used in SWP only")]
        public static EntityTypeDto ConvertToEntityTypeDto(EntityType entityType)
        {
            // Id is the enum's byte value and Name its description; both trust kinds become Trust,
            // Individual becomes SoleTrader, and any unlisted type falls to Unspecified.
            return new EntityTypeDto
            {
                Id = (byte)entityType,
                Name = entityType.GetDescription(),
                WorkpaperEntityType = entityType switch
                {
                    EntityType.Company => WorkpaperEntityType.Company,
                    EntityType.UnitTrust => WorkpaperEntityType.Trust,
                    EntityType.DiscretionaryTrust => WorkpaperEntityType.Trust,
                    EntityType.Partnership => WorkpaperEntityType.Partnership,
                    EntityType.Individual => WorkpaperEntityType.SoleTrader,
                    EntityType.SuperannuationFund => WorkpaperEntityType.SuperannuationFund,
                    EntityType.Association => WorkpaperEntityType.Association,
                    _ => WorkpaperEntityType.Unspecified
                }
            };
        }
            
    }
}
