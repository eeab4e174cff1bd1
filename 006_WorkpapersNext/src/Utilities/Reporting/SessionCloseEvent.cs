/*
 * Usage event named SessionClose with the workbook's status, product, period and start time, and
 * how long the session has lasted.
 */
using System;

using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Utilities.Reporting
{
    public class SessionCloseEvent : ReportEventBase
    {
        public TimeSpan Duration { get; }
        public WorkpaperStatus? Status { get; }
        public int Product { get; }
        public DateTime Period { get; }
        public DateTime StartTime { get; }

        public SessionCloseEvent(WorkbookConfig workbookInfo) : base("SessionClose")
        {
            Status = workbookInfo.Status;
            Product = workbookInfo.ProductNumber;
            Period = workbookInfo.Period;
            StartTime = workbookInfo.StartTime;
            // Measured when the event is built: a start of 09:00 and an event built at 10:30 give
            // 1:30:00.
            Duration = DateTime.Now - workbookInfo.StartTime;
        }
    }
}
