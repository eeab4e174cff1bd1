/*
 * Holds everything needed to render one binder in an export: its details, its sections with their
 * records, columns, index rows, notes and queries, audit history and journal groups. Most Has and
 * Include properties are computed from the stored data, so they cannot drift from it the way
 * separately set flags could.
 */
using System.Text.RegularExpressions;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.Core.Extensions;
using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers.SourceData;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportBinderDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Strips every character other than letters, digits, underscore and dot, then turns dots
        /// into underscores; for example "Q1 Report.v2" becomes "Q1Report_v2".
        /// </summary>
        public string TrimmedBinderName => Regex.Replace(Name, @"[^a-zA-Z0-9_.]+", "").Replace(" ", "_").Replace(".", "_");
        public string BinderType { get; set; }
        public string Description { get; set; }
        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);
        public DateTime? StartDate { get; set; }
        public bool HasStartDate => StartDate.HasValue;
        public DateTime EndDate { get; set; }
        public Guid? SourceId { get; set; }
        public ApiType SourceApiType { get; set; }
        public string SourceName { get; set; }
        public bool HasSource => SourceId.HasValue;
        public List<ExportBinderSectionDto> BinderSections { get; set; }
        public bool IncludeGeneralSection => BinderSections.NotNullAny(s => s.IsGeneralSection);
        /// <summary>
        /// The index is shown when a general section exists or the binder has a source;
        /// IncludeGeneralSection looks for a section whose Id is Guid.Empty.
        /// </summary>
        public bool IncludeIndex => IncludeGeneralSection || HasSource;
        public List<RenderedColumnDto> BinderColumns { get; set; }
        public List<IndexAccountsViewRow> IndexRows { get; set; } = new List<IndexAccountsViewRow>();
        public bool HasNotesAndQueries => NotesAndQueries.NotNullAny();
        public List<ExportMatterDto> NotesAndQueries { get; set; } = new List<ExportMatterDto>();
        public List<ExportAuditHistoryDto> AuditHistories { get; set; } = new List<ExportAuditHistoryDto>();
        public List<ExportJournalGroupDto> JournalGroups { get; set; } = new List<ExportJournalGroupDto>();
        public BinderDetailDto Detail { get; set; }
        /// <summary>
        /// False when Detail is null, when Tolerance is null, or when Tolerance is zero.
        /// </summary>
        public bool HasTolerance => Detail?.Tolerance is not null and not 0m;
        public bool HasAccountingMethod => Detail?.AccountingMethod != null;
        public bool HasDepreciationMethod => Detail?.DepreciationMethod != null;
        public Jurisdiction Jurisdiction { get; set; }
        public StorageState StorageState { get; set; }
        /// <summary>
        /// Needs both the Documents storage state and a stored document id; the StoredDocument
        /// object itself is not checked.
        /// </summary>
        public bool HasActiveStoredDocument => StorageState == StorageState.Documents && StoredDocumentId.HasValue;
        public Guid? StoredDocumentId { get; set; }
        public ExportDocumentDto StoredDocument { get; set; }
        public string Client { get; set; }
        public string Partner { get; set; }
        public string Manager { get; set; }
        public string Reviewer { get; set; }
        public string Preparer { get; set; }
    }
}
