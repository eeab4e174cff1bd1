/*
 * Alternative names for an account, each optionally narrowed to an entity type and jurisdiction.
 * The DTO adds SortOrder for reading back, and the model is the input shape without it.
 */
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;


namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class AccountNameVariantDto
    {
        public string AccountName { get; set; }
        public EntityType? EntityType { get; set; }
        public Jurisdiction? Jurisdiction { get; set; }
        public bool IsMaster { get; set; }
        /// <summary>
        /// Nullable, so a variant can come back with no set order.
        /// </summary>
        public int? SortOrder { get; set; }
    }

    public class AccountNameVariantModel
    {
        public string AccountName { get; set; }
        public EntityType? EntityType { get; set; }
        public Jurisdiction? Jurisdiction { get; set; }
        public bool IsMaster { get; set; }
    }
}
