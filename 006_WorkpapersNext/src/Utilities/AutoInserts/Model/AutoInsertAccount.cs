/*
 * Groups auto-insert records under one trial balance account. Its identity fields come from the
 * account's index record, and its header comes from the parent record's account name.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.AutoInsert;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class AutoInsertAccount : IAutoInsertGroup
    {
        public List<AutoInsertRecord> AutoInserts { get; set; } = new List<AutoInsertRecord>();

        public string SortId { get; }

        public string Header { get; }

        public string DisplayName { get; }

        public string Section { get; }

        public string AccountNo { get; }

        public string AccountName { get; }
        public List<AutoInsertSuggestion> Suggestions { get; set; }

        /// <summary>
        /// For a record that is not a trial balance account, the constructor returns early and
        /// every identity property stays null.
        /// </summary>
        public AutoInsertAccount(WorkpaperRecord record, WorkpaperRecord parent)
        {
            if (!record.IsTrialBalanceAccount)
                return;

            SortId = record.SortId;
            Header = parent?.AccountName;
            DisplayName = record.AccountName;
            Section = record.Section;
            AccountNo = record.AccountNo;
            AccountName = record.AccountNameOnly;
        }

        /// <summary>
        /// A record belongs here when its destination has this account's SortId and is a trial
        /// balance item.
        /// </summary>
        public bool BelongsToGroup(AutoInsertRecord record) => record.DestinationRecord.SortId == SortId && record.DestinationRecord.IsTrialBalanceItem;
    }
}
