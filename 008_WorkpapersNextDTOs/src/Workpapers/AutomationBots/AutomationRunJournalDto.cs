/*
 * A journal taking part in a run stage. It has a role number, an input method, ledger and archived
 * flags, and a journal summary. The model form leaves out the summary.
 */
using System;
using Workpapers.Next.DTOs.Interfaces.AutomationBots;
using Workpapers.Next.DTOs.Journals;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunJournalDto : IAutomationRunParamModel
    {
        public Guid Id { get; set; }
        public Guid JournalId { get; set; }

        public JournalUltraLightDto Journal { get; set; }

        public string StageCode { get; set; }

        public int Role { get; set; }

        public InputMethod InputMethod { get; set; }

        public bool LedgerJournal { get; set; }
        public bool Archived { get; set; }
    }
}
