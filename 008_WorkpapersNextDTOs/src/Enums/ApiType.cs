/*
 * Lists the source systems that data can come from, with explicit numeric values. Description
 * attributes supply spelled-out display names where the member name differs.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum ApiType
	{
		/// <summary>
		/// This member is zero, so an ApiType field that is never set reads as Unspecified.
		/// </summary>
		Unspecified = 0,
		
		Class = 1,
		
		[Description("MYOB AccountRight")]
		MYOBAccountRight = 2,

		[Description("MYOB Essentials")]
		MYOBEssentials = 3,
		
		Xero = 4,

		[Description("QuickBooks Online")]
		QBO = 5,

		Excel = 6,

		[Description("BGL Simple Fund 360")]
		Bgl360 = 7,
		
		MyWorkpapers = 8,

		[Description("Pelvetro APS")]
		Pelvetro = 9,
		[Description("Active Ledger & Reporting")]
		Cirrus = 10,
		Melrivex = 11
	}
}
