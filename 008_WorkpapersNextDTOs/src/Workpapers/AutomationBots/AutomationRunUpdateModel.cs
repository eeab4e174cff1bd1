/*
 * Updates a whole run in one call. It sends the stage inputs and one list each of account, record,
 * journal, datum and document inputs, the same shape as the full run view.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunUpdateModel
    {
        public List<AutomationRunStageModel> RunStages { get; set; }
        public List<AutomationRunAccountModel> RunAccounts { get; set; }
        public List<AutomationRunRecordModel> RunRecords { get; set; }
        public List<AutomationRunJournalModel> RunJournals { get; set; }
        public List<AutomationRunDatumModel> RunData { get; set; }
        public List<AutomationRunDocumentModel> RunDocuments { get; set; }
    }
}
