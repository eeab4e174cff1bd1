/*
 * Bundles the accounts to match with the context they come from: entity type, software, product
 * and period.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.AutoInsert
{
	public class AutoInsertRequestModel
	{
		/// <summary>
		/// Nullable, so a request may leave the entity type unset.
		/// </summary>
		public WorkpaperEntityType? EntityType { get; set; }
		public string Software { get; set; }
		public int ProductId { get; set; }
		public DateTime Period { get; set; }
		public List<AutoInsertAccountModel> Accounts { get; set; }
	}
}
