/*
 * Document parameter with the same fields as AutomationRunDocumentDto; both implement
 * IAutomationRunParamModel, so either can be passed where that interface is expected.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunDocumentModel : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public string StageCode { get; set; }

		public Guid DocumentId { get; set; }

		public int Role { get; set; }

		public InputMethod InputMethod { get; set; }
	}
}
