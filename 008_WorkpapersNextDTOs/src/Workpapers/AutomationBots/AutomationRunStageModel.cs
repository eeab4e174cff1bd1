/*
 * Stage input with the code, time, completion flag and message, but no id or status.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunStageModel
    {
        public string StageCode { get; set; }
        public DateTime? TimeRun { get; set; }
        public bool Completed { get; set; }
        public string BotMessage { get; set; }
    }
}
