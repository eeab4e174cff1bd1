/*
 * Extends a light source account with balances, ancestor ids and child accounts.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Export
{
    public class LinkedSourceAccount : SourceAccountLightDto
    {
        public decimal? Balance { get; set; }
        public List<Guid> Hierarchy { get; set; } = new List<Guid>();

        public IndexAccountRowBalance[] Balances { get; set; }
        public List<LinkedSourceAccount> Children { get; set; }

        /// <summary>
        /// When AccountNo is blank the name stands alone, or 'unknown' if the name is null;
        /// otherwise 'Cash' and '100' give 'Cash (100)'.
        /// </summary>
        public string DisplayName => !string.IsNullOrWhiteSpace(AccountNo) ? AccountName + " (" + AccountNo + ")" : AccountName ?? "unknown";
    }
}
