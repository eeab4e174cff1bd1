/*
 * Names workpaper roles with the power-of-two values 1, 2, 4 and 8; Unspecified is 0.
 */
namespace Workpapers.Next.DTOs.Enums
{
	public enum WorkpaperRoleType
	{
		Unspecified = 0,
		Partner = 1,
		Manager = 2,
		Preparer = 4,
		QualityReviewer = 8
	}
}
