/*
 * Tracks a workpaper item's progress with implicit values from Created (0) to Rejected (10).
 * Description gives spaced names for two of the members.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum WorkpaperItemStatus
	{
		Created,
		[Description("Ready To Send")]
		ReadyToSend,
		Sent,
		[Description("In Progress")]
		InProgress,
		Resolved,
		Draft,
		Manager_Review_Pending,
		Partner_Review_Pending,
		Ready_for_USS_ANZ,
		Review_USS_ANZ,
		Rejected
	}
}
