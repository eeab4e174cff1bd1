/*
 * Chooses how a layout rule treats an account: expand it, or collapse it and either hide the
 * detail or show it in a note.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum LayoutRuleMode
	{
		[Description("")]
		Unspecified,
		Expand,
		[Description("Collapse and hide detail")]
		RollUp,
		[Description("Collapse and show detail in note")]
		RollUpWithNote
	}
}
