/*
 * Full run view: the light summary plus its stages and the accounts, records, journals, data and
 * documents the run used, each in its own list.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunDto : AutomationRunLightDto
    {
        public List<AutomationRunStageDto> RunStages { get; set; }
        public List<AutomationRunAccountDto> RunAccounts { get; set; }
        public List<AutomationRunRecordDto> RunRecords { get; set; }
        public List<AutomationRunJournalDto> RunJournals { get; set; }
        public List<AutomationRunDatumDto> RunData { get; set; }
        public List<AutomationRunDocumentDto> RunDocuments { get; set; }
    }
}
