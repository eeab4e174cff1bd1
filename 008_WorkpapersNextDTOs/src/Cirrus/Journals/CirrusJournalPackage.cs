/*
 * Starting values for journal entry: an optional default date, a default journal number and a set
 * of source accounts.
 */
using System;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Cirrus.Journals
{
    public class CirrusJournalPackage
    {
        public DateTime? DefaultDate { get; set; }
        public string DefaultJournalNo { get; set; }
        public SourceAccountLightDto[] SourceAccounts { get; set; }
    }
}
