/*
 * Groups auto-insert records by index section under a fixed Sections header.
 */
using System.Collections.Generic;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class AutoInsertSection : IAutoInsertGroup
    {
        public List<AutoInsertRecord> AutoInserts { get; set; } = new List<AutoInsertRecord>();
        public string Section { get; }
        public string Header => "Sections";
        public string DisplayName { get; set; }
        
        public AutoInsertSection(string section)
        {
            Section = section;
            DisplayName = "Section " + section;
        }

        /// <summary>
        /// Takes records whose destination is in this section and is not a trial balance item,
        /// leaving those to account groups.
        /// </summary>
        public bool BelongsToGroup(AutoInsertRecord record) =>
            record.DestinationRecord.Section == Section && !record.DestinationRecord.IsTrialBalanceItem;
    }
}
