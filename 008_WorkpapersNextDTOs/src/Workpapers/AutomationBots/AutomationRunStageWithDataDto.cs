/*
 * Stage view with the accounts, journals, records, data and documents that belong to it. These are
 * the same lists the stage update model sends.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunStageWithDataDto : AutomationRunStageDto
    {
        public List<AutomationRunAccountDto> RunAccounts { get; set; }
        public List<AutomationRunJournalDto> RunJournals { get; set; }
        public List<AutomationRunRecordDto> RunRecords { get; set; }
        public List<AutomationRunDatumDto> RunData { get; set; }
        public List<AutomationRunDocumentDto> RunDocuments { get; set; }
    }
}
