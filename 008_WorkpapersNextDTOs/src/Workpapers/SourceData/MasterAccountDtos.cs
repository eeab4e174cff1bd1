/*
 * A master account, keyed by int rather than Guid and placed by Level, SortOrder, an optional
 * ParentId and RootMasterAccountId. The full DTO adds its name variants.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class MasterAccountLightDto : AccountUltraLightDto
    {
        public int Id { get; set; }
        public int Level { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Nullable int, so a master account can have no parent; RootMasterAccountId is a
        /// non-nullable int.
        /// </summary>
        public int? ParentId { get; set; }
        public int RootMasterAccountId { get; set; }
        public AccountTypeLightDto AccountType { get; set; }
        public bool IsHeader { get; set; }
        public string MappingCode { get; set; }
    }

    public class MasterAccountDto : MasterAccountLightDto
    {
         public List<AccountNameVariantDto> NameVariants { get; set; }
    }
}
