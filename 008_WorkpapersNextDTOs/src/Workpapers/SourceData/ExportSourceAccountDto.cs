using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// Account as sent to an external source system.
    /// </summary>
    public class ExportSourceAccountDto
    {
        /// <summary>
        /// Unique reference to the account within the source.
        /// This could either be the original ID of the account, or a concatenation of the AccountNo and AccountName if either (a) the source does not have usable account Ids or (b) the Id has been discarded to make mapping easier. 
        /// </summary>
        public string SourceSystemAccountId { get; set; }
        public Classification Classification { get; set; }
        /// <summary>
        /// Null when no current classification is given.
        /// </summary>
        public CurrentClassification? CurrentClassification { get; set; }
        
        /// <summary>
        /// Optionally provided, this should match an account type id which exists within the source system.
        /// </summary>
        public int? AccountTypeId { get; set; }
        /// <summary>
        /// AccountNo and AccountName may also be part of SourceSystemAccountId when that id is
        /// built from them.
        /// </summary>
        public string AccountNo { get; set; }
        public string AccountName { get; set; }
        public string Description { get; set; }
        public bool Inactive { get; set; }
    }
}
