/*
 * Run summary with the binder, bot type and name, lists of linked and exclusive account ids, the
 * primary account name and the overall run status. The run status uses the same StageStatus type
 * as the stages.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunLightDto
    {
        public Guid Id { get; set; }
        public Guid BinderId { get; set; }
        public BotType BotType { get; set; }
        public string BotName { get; set; }
        public List<Guid> UiLinkedAccountIds { get; set; }
        public List<Guid> ExclusiveAccountIds { get; set; }
        public string PrimaryAccountName { get; set; }
        public StageStatus RunStatus { get; set; }
    }
}
