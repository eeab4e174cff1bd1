/*
 * Carries one account parameter of an automation run, referenced by SourceAccountId and also
 * embedding the account's ultra-light SourceAccount data, with stage, role, lock, UI link and
 * input-method settings.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunAccountDto : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public Guid SourceAccountId { get; set; }
		
		public SourceAccountUltraLightDto SourceAccount { get; set; }
		
		public string StageCode { get; set; }

		public int Role { get; set; }

		public bool ExclusiveLock { get; set; }
		public bool UiLink { get; set; }
		public InputMethod InputMethod { get; set; }
	}
}
