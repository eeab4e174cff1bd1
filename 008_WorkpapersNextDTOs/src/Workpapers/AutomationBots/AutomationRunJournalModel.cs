/*
 * Input form of a run journal. It has the same ids, stage code, role, input method and flags as
 * the DTO, but no nested journal.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunJournalModel : IAutomationRunParamModel
    {
        public Guid Id { get; set; }
        public Guid JournalId { get; set; }

        public string StageCode { get; set; }

        public int Role { get; set; }

        public InputMethod InputMethod { get; set; }

        public bool LedgerJournal { get; set; }
        public bool Archived { get; set; }
    }
}
