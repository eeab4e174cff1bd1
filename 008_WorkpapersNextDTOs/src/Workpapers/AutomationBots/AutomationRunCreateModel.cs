/*
 * Starts a run of one bot type for a binder and an initiating account, optionally tied to a
 * proposed item.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunCreateModel
    {
        public Guid InitiatingAccountId { get; set; }
        public BotType BotType { get; set; }
        public Guid BinderId { get; set; }
        public Guid? ProposedItemId { get; set; }
    }
}
