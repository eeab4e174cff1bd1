/*
 * The bot type and name proposed for a source account, with an optional reconciled flag.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunProposalDto
    {
        public Guid SourceAccountId { get; set; }
        public BotType BotType { get; set; }
        public string BotName { get; set; }
        public bool? Reconciled { get; set; }
    }
}
