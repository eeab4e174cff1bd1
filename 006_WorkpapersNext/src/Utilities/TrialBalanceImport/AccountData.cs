/*
 * Holds the per-row settings of a trial balance import and decides whether a row may carry data. A
 * row qualifies only if it has a SortId and its Formatting contains "Line" or "Total", matched
 * case-sensitively as substrings.
 */
using System;
using System.Linq;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.Utilities.TrialBalanceImport
{
    internal class AccountData
    {
        public string SortId { get; set; }
        public string Level { get; set; }
        private string _Formatting;
        /// <summary>
        /// A null value is replaced by an empty string and stored, so the Contains calls in
        /// CanHaveData never see null.
        /// </summary>
        public string Formatting { get => _Formatting ?? (_Formatting = string.Empty); set => _Formatting = value; }
        public bool? Expanded { get; set; }
        public string Notes { get; set; }
        public string Flag { get; set; }
        public bool CanHaveData
        {
            get
            {
                return !string.IsNullOrEmpty(SortId) && (Formatting.Contains("Line") || Formatting.Contains("Total"));
            }
        }
    }
}
