using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Only the properties common to both SourceAccountTaxonomyWithSwings and SourceAccountTaxonomyFlatDto are present here, everything else is nulled out
    /// </summary>
    public class SourceAccountTaxonomyDto : SourceAccountUltraLightDto 
    {
        /// <summary>
        /// The tax shape holds ids rather than the nested objects of SourceAccountLightDto.
        /// </summary>
        public int? AccountTypeId { get; set; }
        public Guid? TaxonomyId { get; set; }
        public bool IsPrimaryProduction { get; set; }
        public bool IsNonTaxable { get; set; }
    }

    /// <summary>
    /// No members; it adds only the ISwingingAccount marker to the ultra-light shape.
    /// </summary>
    public class SwingingSourceAccountUltraLightDto : SourceAccountUltraLightDto, ISwingingAccount, ISourceAccountIdentity
    {
    }

    /// <summary>
    /// Swinging variant of the taxonomy shape; again only the marker interface is added.
    /// </summary>
    public class SwingingSourceAccountTaxonomyDto : SourceAccountTaxonomyDto, ISwingingAccount, ISourceAccountIdentity
    {
    }
}
