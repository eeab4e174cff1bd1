/*
 * Swinging account details: a flag, a name, an account type, a taxonomy, and swinging mapping and
 * export codes.
 */
using System;
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    public class CirrusSwingingAccountInfo
    {
        public bool? IsSwingingAccount { get; set; }
        public string SwingingAccountName { get; set; }
        public AccountTypeLightDto SwingingAccountType { get; set; }  // Assume this is the type from template account
        public TaxonomyLightDto SwingingTaxonomy { get; set; }
        /// <summary>
        /// Both ids are read from the nested objects and are null when those objects are null.
        /// </summary>
        public int? SwingingAccountTypeId => SwingingAccountType?.Id;
        public Guid? SwingingTaxonomyId => SwingingTaxonomy?.Id;

        /// <summary>
        /// True when the flag, name, type id or taxonomy id is set; the mapping and export codes
        /// are not checked, so codes alone give false.
        /// </summary>
        public bool HasInfo => IsSwingingAccount.HasValue || SwingingAccountName != null || SwingingAccountTypeId.HasValue || SwingingTaxonomyId.HasValue;

        public string SwingingMappingCode { get; set; }
        public string SwingingMappingSubCode { get; set; }
        public string SwingingBenchmarkCode { get; set; }
        public string SwingingExportCode { get; set; }

        public string SwingingExportAccountNo { get; set; }
        public string SwingingExportAccountName { get; set; }
    }
}
