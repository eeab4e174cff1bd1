/*
 * An account as read from a connection: its classification, ledger side, source-system identifiers
 * and account-type settings, tied to a parent by ParentId.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class ConnectionAccountModel
    {
        public Guid Id { get; set; }
        public Classification Classification { get; set; }
        public LedgerSide LedgerSide { get; set; }
        public AccountClass? AccountClass { get; set; } // contextual

        public string AccountName { get; set; }
        public string AccountNo { get; set; }
        public string Description { get; set; }
        public string SourceAccountSystemId { get; set; }
        /// <summary>
        /// Nullable, while AccountTypeMode is not, so a mode is always present even when no type id
        /// is set.
        /// </summary>
        public int? AccountTypeId { get; set; }
        public AccountTypeMode AccountTypeMode { get; set; }

        public Guid ParentId { get; set; }
        public RiskPriority RiskPriority { get; set; }
    }
}
