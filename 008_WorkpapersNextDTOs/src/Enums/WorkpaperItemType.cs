/*
 * Classifies workpaper items with values that are distinct powers of two. A bitwise combination
 * such as 3 (ClientQuery plus MatterForManager) therefore never equals a single member, and
 * Unspecified is 0.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum WorkpaperItemType
	{
		[Description("")]
		Unspecified = 0,
		[Description("Client Query")]
		ClientQuery = 1,
		[Description("Matter for Manager")]
		MatterForManager = 2,
		[Description("Matter for Partner")]
		MatterForPartner = 4,
		[Description("Review Point")]
		ReviewPoint = 8,
		[Description("Item Forward")]
		ItemForward = 16,
		Comment = 32
	}
}
