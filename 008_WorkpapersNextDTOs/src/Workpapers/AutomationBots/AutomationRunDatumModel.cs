/*
 * Datum parameter that keeps its data in the string Value, with BooleanValue and DecimalValue
 * reading and writing that same string.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunDatumModel : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public string StageCode { get; set; }
		
		public DatumType DatumType { get; set; }

		public int Role { get; set; }

		public string DatumId { get; set; }

		public string Value { get; set; }
		public string TriggersStageCode { get; set; }

		public bool? BooleanValue
		{
			// A null or empty Value gives null; otherwise only the exact text "true" is true, so
			// "True" reads as false; the setter stores true as "true" and null as null.
			get => !string.IsNullOrEmpty(this.Value) ? this.Value == "true" : default(bool?);
			set => this.Value = value?.ToString().ToLower();
		}
		
		public decimal? DecimalValue
		{
			// decimal.Parse and ToString("0.##") use the current culture; non-numeric text throws
			// a FormatException, and the setter keeps at most two decimals, so 3.14159 is stored
			// as "3.14".
			get => !string.IsNullOrEmpty(this.Value) ? decimal.Parse(this.Value) : default(decimal?);
			set => this.Value = value?.ToString("0.##");
		}

		public InputMethod InputMethod { get; set; }
	}
}
