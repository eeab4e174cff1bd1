/*
 * Orders workpaper statuses numerically. The first three members take 0, 1 and 2 implicitly, and
 * the explicit values then jump to 4, 32, 64, 128 and 256, so numeric comparisons follow the
 * listed order.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum WorkpaperStatus
	{
		Created,
		[Description("In Progress")]
		InProgress,
		[Description("Client Query")]
		ClientQuery,
		[Description("Ready for Review")]
		ReadyForReview = 4,
		Review = 32,
		[Description("Final Review")]
		FinalReview = 64,
		Complete = 128,
		[Description("Uploaded for File Review")]
		UploadedForFileReview = 256
	}
}
