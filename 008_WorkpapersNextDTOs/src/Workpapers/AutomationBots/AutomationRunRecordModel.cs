/*
 * Input form of a run record: id, record id, stage code, role and input method, without the nested
 * record.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunRecordModel : IAutomationRunParamModel
    {
        public Guid Id { get; set; }
        public Guid WorkpaperRecordId { get; set; }

        public string StageCode { get; set; }

        public int Role { get; set; }

        public InputMethod InputMethod { get; set; }
    }
}
