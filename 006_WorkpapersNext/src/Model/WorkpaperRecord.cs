/*
 * Holds one workpaper entry from the workbook's records, with derived flags that classify trial
 * balance items. PropertyRepositoryMode attributes give some properties a write mode, either
 * WriteIfChanged or WriteIfNoFormula.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Repositories;
using Workpapers.Next.Common;
using Range = Microsoft.Office.Interop.Excel.Range;
using Serilog;

namespace Workpapers.Next.Model
{
    public class WorkpaperRecord
    {
        public int ExcelRow { get; set; }

        public string VisibleTitle => Title ?? Notes;

        /// <summary>
        /// In trial balance mode the text goes into Notes and Title is cleared. VisibleTitle falls
        /// back from Title to Notes, so it still shows the text.
        /// </summary>
        public void SetTitle(Mode mode, string text)
        {
            Title = text;
            if (mode == Model.Mode.TrialBalance)
            {
                Title = null;
                Notes = text;
            }
        }

        [PropertyRepositoryMode(RepositoryMode.WriteIfChanged)]
        public string Title { get; set; }
        [PropertyRepositoryMode(RepositoryMode.WriteIfNoFormula)]
        public string Links { get; set; }
        public string Commands { get; set; }
        public WorkpaperType WPType { get; set; }
        public string Ref { get; set; }
        public string Template { get; set; }
        public string Mode { get; set; }
        /// <summary>
        /// Drops the first three characters of Mode. A Mode shorter than three characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string Section => Mode?.Substring(3, Mode.Length - 3);

        [PropertyRepositoryMode(RepositoryMode.WriteIfChanged)]
        public string Notes { get; set; }
        [PropertyRepositoryMode(RepositoryMode.WriteIfNoFormula)]
        public string Status { get; set; }
        public string StatusUpdatedBy { get; set; }
        [PropertyDataType(DataType.Date)]
        public string StatusChangeDate { get; set; }
        [PropertyRepositoryMode(RepositoryMode.WriteIfNoFormula)]
        public bool HasUnreadChat { get; set; }
        [PropertyRepositoryMode(RepositoryMode.WriteIfNoFormula)]
        public bool HasChat { get; set; }
        /// <summary>
        /// RollOver and RolledOver use "P" for yes. RolledOver gives "O" when HasRolledOver is
        /// false.
        /// </summary>
        public string RollOver { get; set; } = "P";

        public bool IsRollOver => RollOver == "P";
        public bool HasRolledOver { get; set; }

        public string RolledOver => HasRolledOver ? "P" : "O";
        public string AccountName { get; set; }
        /// <summary>
        /// The number is the text in a trailing bracket after a space. "Cash at Bank (1-1100)"
        /// matches " (1-1100)", and Substring(2, length - 3) leaves "1-1100". Without such a suffix
        /// the result is an empty string.
        /// </summary>
        public string AccountNo =>
            AccountName == null
                ? null
                : Regex.Match(AccountName, @"\s\(([^)]*)\)$").Value is var lastAccountValue && !string.IsNullOrEmpty(lastAccountValue) ? lastAccountValue.Substring(2, lastAccountValue.Length - 3) : "";
        public string AccountNameOnly
        {
            get
            {
                // For the same example this returns "Cash at Bank". With no suffix the whole name
                // is kept, and a null name gives null.
                var acc = Regex.Match((AccountName ?? ""), @"\s\(([^)]*)\)$")?.Value;
                return AccountName?.Substring(0, AccountName.Length - acc.Length);
            }
        }
        /// <summary>
        /// Non-digits are removed before parsing, so "A-0120" gives 120. A SortId with no digits,
        /// or too many to fit an int, gives null.
        /// </summary>
        public int? SortIdInt => 
            string.IsNullOrEmpty(SortId) ? 
                (int?) null :
                int.TryParse(Regex.Replace(SortId, @"[^\d]", ""), out var sortId) ? 
                    sortId : 
                    (int?) null;
        public bool IsTrialBalanceItem => !string.IsNullOrEmpty(SortId);
        public bool IsTrialBalanceAccount => IsTrialBalanceItem && !IsTrialBalanceWorkpaper;
        public bool IsHeaderAccount => IsTrialBalanceAccount && Formatting.StartsWith("Header_");
        public bool IsTotalAccount => IsTrialBalanceAccount && Formatting.StartsWith("Total_");
        /// <summary>
        /// Level defaults to 100, so any record with a SortId counts as a trial balance workpaper
        /// unless Level is set otherwise. Only the other items count as accounts.
        /// </summary>
        public bool IsTrialBalanceWorkpaper => IsTrialBalanceItem && Level == 100;
        public string SortId { get; set; }
        public int? Level { get; set; } = 100;
        public string Formatting { get; set; }
        public bool Expanded { get; set; }
        [PropertyRepositoryMode(RepositoryMode.WriteIfNoFormula)]
        public string ReconcileTo { get; set; }

        public bool IsValid { get; set; }
        
        [Obsolete]
        public string UniqueRef => $"{Links}_{Ref}";

        public override string ToString()
        {
            return $"{VisibleTitle} [{Links}] {WPType.GetDescription()}";
        }
    }
}
