/*
 * One trial balance export row for a source account: a nullable balance, a swinging flag, and
 * mapping, mapping sub, export and benchmark codes.
 */
using System;

namespace Workpapers.Next.DTOs.Binders
{
    public class TrialBalanceExportData
    {
        public Guid SourceAccountId { get; set; }
        public decimal? Balance { get; set; }
        public bool IsSwinging { get; set; }
        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }
        public string ExportCode { get; set; }
        public string BenchmarkCode { get; set; }
    }
}
