/*
 * Repeats the light account type's id, name and classification without inheriting from it, and
 * adds a default taxonomy id and an optional non-current one.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class AccountTypeLightWithTaxonomyDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Classification Classification { get; set; }
        public Guid DefaultTaxonomyId { get; set; }
        public Guid? DefaultNonCurrentTaxonomyId { get; set; }
    }
}
