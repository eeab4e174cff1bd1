/*
 * Names comparison operators with implicit values 0 to 5. Each Description holds the operator's
 * symbol, such as "<=" for LessThanOrEqualTo.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
	public enum ComparisonOperator
	{
		[Description("")]
		Unspecified,
		[Description("<")]
		LessThan,
		[Description("<=")]
		LessThanOrEqualTo,
		[Description("=")]
		EqualTo,
		[Description(">=")]
		GreaterThanOrEqualTo,
		[Description(">")]
		GreaterThan
	}
}
