/*
 * Carries one datum parameter of an automation run: the datum's type and id, the stage it belongs
 * to, and the TriggersStageCode value.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunDatumDto : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public string StageCode { get; set; }
		
		public DatumType DatumType { get; set; }

		public int Role { get; set; }

		public string DatumId { get; set; }

		/// <summary>
		/// Raw text only; this class has no typed accessors, unlike AutomationRunDatumModel.
		/// </summary>
		public string Value { get; set; }

		public InputMethod InputMethod { get; set; }
		public string TriggersStageCode { get; set; }
	}
}
