/*
 * One stage of a run: its code, optional run time, completion flag, bot message and stage status.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunStageDto
    {
        public Guid Id { get; set; }
        public string StageCode { get; set; }
        public DateTime? TimeRun { get; set; }
        public bool Completed { get; set; }
        public string BotMessage { get; set; }

        public StageStatus StageStatus { get; set; }
    }
}
