/*
 * Editable mapping, export and classification properties of a source account, with IsValid
 * checking that at least one of them is supplied.
 */
using System;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
	public class TransientAccountPropertiesUpdateModel
	{
		public bool IfNegative { get; set; }

		public Guid? ParentAccountId { get; set; }

		public string MappingCode { get; set; }

		public string MappingSubCode { get; set; }

		public string ExportCode { get; set; }

		public string AccountNo { get; set; }

		public string AccountName { get; set; }

		public string ExportAccountNo { get; set; }

		public string ExportAccountName { get; set; }

		public string BenchmarkCode { get; set; }


		public int? AccountTypeId { get; set; }


		public Guid? TaxonomyId { get; set; }

		public bool Revert { get; set; }

		/// <summary>
		/// True when ParentAccountId is set, when any string field gives a non-null Cleanse()
		/// result, or when AccountTypeId or TaxonomyId is set; IfNegative and Revert are not
		/// considered. Example: everything null except AccountTypeId 5 gives true, and everything
		/// null gives false.
		/// </summary>
		public bool IsValid
			=> this.ParentAccountId != null ||
			   !(MappingCode?.Cleanse() == null
			   && MappingSubCode?.Cleanse() == null
			   && ExportCode?.Cleanse() == null 
			   && AccountNo?.Cleanse() == null 
			   && AccountName?.Cleanse() == null 
			   && ExportAccountNo?.Cleanse() == null 
			   && ExportAccountName?.Cleanse() == null 
			   && BenchmarkCode?.Cleanse() == null 
			   && AccountTypeId == null && TaxonomyId == null);
	}
}
