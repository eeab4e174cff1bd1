/*
 * Balance of one source account; ParentAccountId and BinderColumnDataId are marked JsonIgnore, so
 * System.Text.Json leaves them out when serializing and reading.
 */
using System;
using System.Text.Json.Serialization;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
	public class AccountBalanceDto
	{
		[JsonIgnore] public Guid? ParentAccountId { get; set; }

		public Guid SourceAccountId { get; set; }

		[JsonIgnore] public Guid BinderColumnDataId { get; set; }

		public decimal? Balance { get; set; }

		public bool IsSwinging { get; set; }
	}
}
