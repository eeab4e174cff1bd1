/*
 * Carries one document parameter of an automation run: the DocumentId together with its stage
 * code, role and input method.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunDocumentDto : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public string StageCode { get; set; }

		public Guid DocumentId { get; set; }

		public int Role { get; set; }

		public InputMethod InputMethod { get; set; }
	}
}
