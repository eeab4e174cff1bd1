/*
 * Update for one stage, named by StageCode. It carries the account, record, journal, datum and
 * document inputs for that stage.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class AutomationRunStageUpdateModel
    {
        public string StageCode { get; set; }

        public List<AutomationRunAccountModel> RunAccounts { get; set; }
        public List<AutomationRunRecordModel> RunRecords { get; set; }
        public List<AutomationRunJournalModel> RunJournals { get; set; }
        public List<AutomationRunDatumModel> RunData { get; set; }
        public List<AutomationRunDocumentModel> RunDocuments { get; set; }
    }
}
