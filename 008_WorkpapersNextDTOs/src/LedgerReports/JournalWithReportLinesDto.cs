/*
 * Groups a journal's header fields with its report lines, each one a JournalReportLineDto.
 * ToString labels the journal by passing the nullable JournalType to the GetDescription extension
 * and then adding JournalNo.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Journals;

namespace Workpapers.Next.DTOs.LedgerReports
{
    public class JournalWithReportLinesDto
    {
        public Guid Id { get; set; }

        public DateTime Date { get; set; }

        public DateTime? StartDate { get; set; }

        public JournalType? JournalType { get; set; }

        public string JournalNo { get; set; }

        public string SourceJournalId { get; set; }

        public string Memo { get; set; }

        public List<JournalReportLineDto> JournalLines { get; set; }

        public override string ToString()
        {
            return $"{JournalType.GetDescription()}: {JournalNo}";
        }
    }
}
