/*
 * A workpaper record taking part in a run stage, named by stage code. It has a role number, an
 * input method and a minimal record view, which the model form leaves out.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;
using Workpapers.Next.DTOs.WorkpaperRecords;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunRecordDto : IAutomationRunParamModel
    {
        public Guid Id { get; set; }
        public Guid WorkpaperRecordId { get; set; }

        public WorkpaperRecordUltraLightDto WorkpaperRecord { get; set; }

        public string StageCode { get; set; }

        public int Role { get; set; }

        public InputMethod InputMethod { get; set; }
    }
}
