/*
 * Describes an ordered rule that expands or collapses an account, optionally acting on its
 * sub-accounts as well.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Melrivex
{
	public class LayoutRule
	{
		public int Id { get; set; }
		public int SortOrder { get; set; }
		public LayoutRuleMode Mode { get; set; }
		public Guid? AccountId { get; set; }
		public bool ActOnSubAccounts { get; set; }
		public Account Account { get; set; }
		/// <summary>
		/// Together with NoOfChildren this forms a condition on the child count, such as
		/// GreaterThan with 3; NoOfChildren may be null.
		/// </summary>
		public ComparisonOperator WhereChildren { get; set; }
		public int? NoOfChildren { get; set; }
		public string RuleDescription { get; set; }
	}
}
