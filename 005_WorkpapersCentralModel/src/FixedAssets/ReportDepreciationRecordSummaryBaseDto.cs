using System.Text.Json.Serialization;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.FixedAssets
{
	public class ReportDepreciationRecordSummaryBaseDto : IModel
	{
		/// <summary>
		/// Cost/GVA at start year
		/// </summary>
		public decimal OpeningCost { get; set; }

		/// <summary>
		/// Cost/GVA at end year
		/// </summary>
		public decimal ClosingCost { get; set; }
		/// <summary>
		/// Carrying amounts track the book value, while OpeningCost and ClosingCost track cost.
		/// </summary>
		public decimal OpeningCarryingAmount { get; set; }
		public decimal CarryingAmountAdjustment { get; set; }
		public decimal Additions { get; set; }
		public decimal DisposalValue { get; set; }
		public decimal Depreciation { get; set; }
		public decimal PrivateDepreciation { get; set; }

		/// <summary>
		/// Includes both capital and non-capital balancing adjustments.
		/// </summary>
		public decimal BalancingAdjustment { get; set; }

		/// <summary>
		/// No need to be transmitted from back-end, calculated in front-end.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public decimal PrivateBalancingAdjustment { get; set; }

		public decimal ClosingCarryingAmount { get; set; }

		/// <summary>
		/// No need to be transmitted from back-end, calculated in front-end.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public decimal CapitalBalancingAdjustment { get; set; }

		/// <summary>
		/// No need to be transmitted from back-end, calculated in front-end.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public decimal NonCapitalBalancingAdjustment => BalancingAdjustment - CapitalBalancingAdjustment;
	}

	/// <summary>
	/// Stored as a byte. The values start at 1, so the default of 0 means neither type.
	/// </summary>
	public enum DepreciationType : byte
    {
		Taxation = 1,

		Accounting = 2
    }
}
