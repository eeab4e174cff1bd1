/*
 * Holds the same account parameter as AutomationRunAccountDto but refers to the source account
 * only by SourceAccountId, with no embedded account object; both implement
 * IAutomationRunParamModel.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
	public class AutomationRunAccountModel : IAutomationRunParamModel
	{
		public Guid Id { get; set; }

		public Guid SourceAccountId { get; set; }
		
		public string StageCode { get; set; }

		public int Role { get; set; }
		
		public bool ExclusiveLock { get; set; }
		public bool UiLink { get; set; }
		public InputMethod InputMethod { get; set; }
	}
}
