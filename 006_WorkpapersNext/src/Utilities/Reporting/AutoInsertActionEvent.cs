/*
 * Usage event named AutoInsertAction that describes one user action on an auto-insert screen
 * within a session. It includes the workbook's period, start time and status, and whether opening
 * balances and suggestions were present.
 */
using System;

using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Utilities.Reporting
{
    public class AutoInsertActionEvent : ReportEventBase
    {
        public Guid SessionId { get; set; }
        public AutoInsertScreen Screen { get; set; }
        public AutoInsertAction Action { get; set; }
        public int? StartingAutoInserts { get; set; }
        public int? ProceedingAutoInserts { get; set; }
        public bool HasOpeningBalances { get; }
        public bool HasAiSuggestions { get; }
        public DateTime Period { get; private set; }
        public DateTime StartTime { get; private set; }
        public WorkpaperStatus? Status { get; private set; }

        /// <summary>
        /// Both counts are optional and stay null when the caller omits them.
        /// </summary>
        public AutoInsertActionEvent(Guid sessionId, WorkbookConfig workbookInfo, AutoInsertScreen screen, AutoInsertAction action, bool hasOpeningBalances, bool hasAiSuggestions, 
                                     int? startingAutoInserts = null, int? proceedingAutoInserts = null )
            : base("AutoInsertAction")
        {
            SessionId = sessionId;
            // Period, StartTime and Status are copied from the config when the event is built, so
            // later changes to the config are not reflected.
            Period = workbookInfo.Period;
            StartTime = workbookInfo.StartTime;
            Status = workbookInfo.Status;
            Screen = screen;
            Action = action;
            HasOpeningBalances = hasOpeningBalances;
            HasAiSuggestions = hasAiSuggestions;
            StartingAutoInserts = startingAutoInserts;
            ProceedingAutoInserts = proceedingAutoInserts;
        }
    }
}
