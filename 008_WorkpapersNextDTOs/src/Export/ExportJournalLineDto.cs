/*
 * One journal line prepared for export.
 */
using Workpapers.Next.DTOs.Workpapers.SourceData;
using System;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportJournalLineDto
    {
        public int SortOrder { get; set; }

        public SourceAccountUltraLightDto SourceAccount { get; set; }

        public string Memo { get; set; }

        public decimal? Balance { get; set; }

        public decimal? Quantity { get; set; }

        /// <summary>
        /// A positive balance counts as a credit and a negative one as a debit; a null or zero
        /// balance is neither, because lifted comparisons with null are false.
        /// </summary>
        public bool Credit => Balance > 0;

        public bool Debit => Balance < 0;

        public bool QuantityExists => Quantity > 0;

        public Guid BinderColumnDataId { get; set; }
    }
}
