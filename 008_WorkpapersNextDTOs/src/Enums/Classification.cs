/*
 * Classifies accounts as asset, liability, equity, revenue, cost of goods sold, expense or other,
 * with 0 left unspecified.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum Classification
	{
		[Description("")]
		Unspecified = 0,
		Asset = 1,
		Liability = 2,
		Equity = 3,
		Revenue = 4,

		[Description("Cost of Goods Sold")]
		COGS = 5,
		Expense = 6,
		Other = 7
	}
}
