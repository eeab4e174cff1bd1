using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	/// <summary>
	/// Item progress, in order.
	/// </summary>
	public enum WorkpaperItemStatus
	{
		Created,
		[Description("Ready To Send")]
		ReadyToSend,
		Sent,
		[Description("In Progress")]
		InProgress,
		Resolved
	}
}
