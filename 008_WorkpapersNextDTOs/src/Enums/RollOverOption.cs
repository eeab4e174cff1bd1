/*
 * Chooses how a template rolls over. Numbering starts at 1, so a default value of 0 matches no
 * member.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum RollOverOption
	{
		[Description("Roll over")]
		RollOver = 1,
		[Description("Roll over single entry")]
		SingleInstance,
		[Description("Do not roll over")]
		DoNotRollOver
	}
}
