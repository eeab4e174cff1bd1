/*
 * Builds auto-insert suggestions for a destination workbook and sorts them into groups. The
 * constructor creates one group per section, and in Trial Balance mode one per account. Callers
 * then chain methods on the builder: AddSectionNames labels the section groups, while
 * AddSuggestionsFromOpeningBalances and AddSuggestionsFromAi create AutoInsertRecord items and
 * pass them to MapAutoInsertRecords, which appends them to every group they belong to. The group
 * list is the state these methods share. Build returns only the groups that received at least one
 * record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.AutoInsert;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities.AutoInserts.Model;

namespace Workpapers.Next.Utilities.AutoInserts {
    public class AutoInsertSuggestionBuilder {
        private readonly TemplatesHouse _templatesHouse;
        private readonly Workbook _destinationWorkbook;
        private readonly AiService _aiService;
        /// <summary>
        /// Filled once by InitialiseGroups; after that, only the AutoInserts of each group change.
        /// </summary>
        private readonly List<IAutoInsertGroup> _autoInsertSuggestions = new List<IAutoInsertGroup>();
        private readonly WorkbookConfig _destinationConfig;
        
        public AutoInsertSuggestionBuilder(TemplatesHouse templatesHouse, Workbook destinationWorkbook) {
            _templatesHouse = templatesHouse;
            _destinationWorkbook = destinationWorkbook;
            _aiService = new AiService();
            // The config must be read before InitialiseGroups runs, because that method checks its
            // application mode.
            _destinationConfig = AppState.GetWorkbookConfig(_destinationWorkbook);
            
            InitialiseGroups();
        }

        /// <summary>
        /// Adds a group for each section in the destination workbook.
        /// If in Trial Balance: also adds a group for each account in the destination workbook
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when the groups have already been initialised.</exception>
        private void InitialiseGroups() {
            // Guards against adding every group a second time.
            if (_autoInsertSuggestions.Any()) {
                throw new InvalidOperationException("You have already run InitialiseGroups().");
            }
            
            using (var destinationRepo = new WorkpaperRecordRepository(_destinationWorkbook)) {
                destinationRepo.ReadAllSections(false).ForEach(s => _autoInsertSuggestions.Add(new AutoInsertSection(s)));

                if (_destinationConfig.ApplicationType.Mode == Mode.TrialBalance) {
                    // Total accounts get no group, and they are filtered out before header
                    // tracking so they never reset the current header.
                    var destinationTbAccounts = destinationRepo.ReadAllTrialBalanceAccounts(false).Where(r => !r.IsTotalAccount);
                    
                    // Each non-header account is paired with the nearest header read before it.
                    // For H1, A, B, H2, C, accounts A and B get H1 and C gets H2. Accounts that
                    // come before any header get null.
                    WorkpaperRecord currentHeader = null;
                
                    foreach (var destinationAccount in destinationTbAccounts) {
                        if (destinationAccount.IsHeaderAccount) {
                            currentHeader = destinationAccount;
                            continue;
                        }
                    
                        _autoInsertSuggestions.Add(new AutoInsertAccount(destinationAccount, currentHeader));
                    }
                }
            }
        }
        
        public AutoInsertSuggestionBuilder AddSectionNames(List<SectionDto> sections) {
            foreach (var group in _autoInsertSuggestions.OfType<AutoInsertSection>()) {
                // The first DTO whose Reference matches wins. Groups with no match keep their
                // existing DisplayName.
                var s = sections.FirstOrDefault(s => s.Reference == group.Section);
                
                if (s != null) {
                    group.DisplayName = s.Name;
                }
            }

            // Returns the same builder so the calls can be chained.
            return this;
        }
        
        public AutoInsertSuggestionBuilder AddSuggestionsFromOpeningBalances(Workbook importWorkbook) {
            // Throws when the destination produced no section or account groups.
            if (!_autoInsertSuggestions.Any()) {
                throw new InvalidOperationException("You must run InitialiseGroups before running suggestions.");
            }
            
            Worksheet importIndex = null;
            Worksheet destinationIndex = null;
            WorkpaperRecordRepository importRepo = null;
            WorkpaperRecordRepository destinationRepo = null;

            try {
                importIndex = SheetUtils.GetSheetFromName(importWorkbook, "Index", false);
                destinationIndex = SheetUtils.GetSheetFromName(_destinationWorkbook, "Index", false);

                importRepo = new WorkpaperRecordRepository(importIndex);
                destinationRepo = new WorkpaperRecordRepository(destinationIndex);
                
                var destinationRecords = destinationRepo.ReadAll(false).ToList();
                
                // Keeps only roll-over records. Outside Trial Balance mode (the global AppState
                // mode is checked here), records whose visible title contains "rates" in any
                // letter case are dropped. Records with a null title are kept.
                var records = importRepo.ReadAll(false)
                    .Where(r => r.IsRollOver)
                    .Where(r => AppState.ApplicationType.Mode == Mode.TrialBalance || (r.VisibleTitle == null || !r.VisibleTitle.ToLower().Contains("rates")));
                
                string[] templateExcludes = { "Fixed", "O01", "O02", "O03" };
                string[] linkExcludes = { "TR1", "MV1" }; 
                // Both exclusions use exact, case-sensitive matches on Template and Links.
                records = records.Where(r => !templateExcludes.Contains(r.Template)).Where(r => !linkExcludes.Contains(r.Links));

                // Materialised into a list so that later steps can remove items from it.
                var suggestions = records.Select(r => new AutoInsertRecord(r, destinationIndex, _destinationConfig)).ToList();
                
                // Loops over a copy because the body may remove the current item from suggestions.
                // Only records of Worksheet type are checked.
                foreach (var suggestion in suggestions.ToList().Where(s => s.DestinationRecord.WPType.IsOfType(ReferenceType.Worksheet))) {
                    var destinationWorksheetTemplate = _templatesHouse.Worksheets.FirstOrDefault(t => t.TemplateId == suggestion.DestinationRecord.Template);

                    if (destinationWorksheetTemplate is null) {
                        // Fallback lookup: finds a mapping whose template id, as a string, equals
                        // the record's Template, then uses the worksheet template with the mapped
                        // Id. That template's Commands replace the record's only when they are
                        // non-empty.
                        var mapping = _templatesHouse.Mappings.FirstOrDefault(m => m.WorkpaperRecordTemplateId.ToString() == suggestion.DestinationRecord.Template);

                        if (mapping is not null) {
                            destinationWorksheetTemplate = _templatesHouse.Worksheets.FirstOrDefault(t => t.Id == mapping.MappedWorkpaperRecordTemplateId);
                            suggestion.DestinationRecord.Commands = !string.IsNullOrEmpty(destinationWorksheetTemplate?.Commands) ? destinationWorksheetTemplate.Commands : suggestion.DestinationRecord.Commands;
                        }
                    }

                    // If no template is found, Template stays null and the suggestion is kept with
                    // no roll-over rule applied.
                    suggestion.Template = destinationWorksheetTemplate;
                    
                    if (suggestion.Template is not null) {
                        if (suggestion.Template.RollOverOption == RollOverOption.DoNotRollOver) {
                            suggestions.Remove(suggestion);
                        } else {
                            var destinationWorkingRef = destinationRecords.FirstOrDefault(r => r.Template == suggestion.DestinationRecord.Template);
                        
                            // A single-instance template that already has a record in the
                            // destination reuses that record's Ref instead of creating a new one.
                            if (suggestion.Template.RollOverOption == RollOverOption.SingleInstance && destinationWorkingRef is not null) {
                                suggestion.Ref = destinationWorkingRef.Ref;
                            }
                        }
                    }
                }

                // Keeps only the first single-instance suggestion for each template. If three
                // suggestions share template X, the first is kept and the other two are removed.
                suggestions
                    .Where(s => !string.IsNullOrEmpty(s.DestinationRecord.Template))
                    .Where(s => s.DestinationRecord.WPType.IsOfType(ReferenceType.Worksheet))
                    .Where(s => s.Template is not null && s.Template.RollOverOption == RollOverOption.SingleInstance)
                    .GroupBy(s => s.DestinationRecord.Template)
                    .Where(g => g.Count() > 1)
                    .SelectMany(g => g.Skip(1))
                    .Distinct()
                    .ToList()
                    .ForEach(d => suggestions.Remove(d));

                // Records whose InsertMode is Error are logged and then dropped before mapping.
                if (suggestions.Any(s => s.InsertMode == AutoInsertMode.Error)) {
                    Log.Warning("The following workpaper records have not been processed correctly while preparing suggestions from opening balances. {records}", suggestions.Where(s => s.InsertMode == AutoInsertMode.Error).Select(s => s.ToString()));
                    suggestions = suggestions.Where(s => s.InsertMode != AutoInsertMode.Error).ToList();
                }
                
                MapAutoInsertRecords(suggestions);
                
                return this;
            } finally {
                // The null checks cover a failure that happens before a repository was created.
                // Repositories are disposed before the worksheets they read from are released.
                importRepo?.Dispose();
                destinationRepo?.Dispose();
                ComHelper.ReleaseCom(ref destinationIndex, "destinationIndex", false);
                ComHelper.ReleaseCom(ref importIndex, "importIndex", false);
            }
        }

        /// <summary>
        /// Sends only the account groups to the AI service. The result goes back to the caller, who
        /// passes it to AddSuggestionsFromAi.
        /// </summary>
        public async Task<List<AutoInsertSuggestion>> GetAiSuggestionsAsync() {
            return await _aiService.GetSuggestions(
                AppState.EntityType(_destinationWorkbook),
                _destinationConfig.GetSoftwareType(_destinationWorkbook),
                _destinationConfig.ProductNumber,
                _destinationConfig.Period,
                _autoInsertSuggestions.OfType<AutoInsertAccount>()
            );
        }

        public AutoInsertSuggestionBuilder AddSuggestionsFromAi(List<AutoInsertSuggestion> aiSuggestions) {
            var suggestions = new List<AutoInsertRecord>();
            var destinationIndexWorksheet = SheetUtils.GetSheetFromName(_destinationWorkbook, "Index", false);

            try {
                // Sorting by score before DistinctBy keeps the highest-scoring suggestion for each
                // SortId. For SortId 7 with scores 0.9 and 0.4, the 0.9 suggestion is kept.
                foreach (var suggestion in aiSuggestions.OrderByDescending(s => s.Score).DistinctBy(s => s.SortId)) {
                    var group = _autoInsertSuggestions.OfType<AutoInsertAccount>().FirstOrDefault(a => a.SortId == suggestion.SortId);
                    var destinationWorksheetTemplate = _templatesHouse.Worksheets.FirstOrDefault(w => w.Id == suggestion.WorkpaperTemplateId);

                    // A suggestion is used only when its account group and worksheet template both
                    // exist and the group has no auto-inserts yet. Records added earlier, such as
                    // from opening balances, therefore take precedence, so the order of calls
                    // matters.
                    if (destinationWorksheetTemplate is not null && group is not null && group.AutoInserts.IsEmpty()) {
                        suggestions.Add(new AutoInsertRecord(group, destinationWorksheetTemplate, destinationIndexWorksheet, _destinationConfig, suggestion.SuggestionSource));
                    }
                }
                
                MapAutoInsertRecords(suggestions);
                
                return this;
            } finally {
                // Releases the index sheet even if building the records throws.
                ComHelper.ReleaseCom(ref destinationIndexWorksheet, "index", true);
            }
        }
        
        /// <summary>
        /// A record goes to every group whose BelongsToGroup accepts it, so it can appear in more
        /// than one group. A record that matches no group is dropped.
        /// </summary>
        private void MapAutoInsertRecords(List<AutoInsertRecord> records) {
            foreach (var group in _autoInsertSuggestions) {
                group.AutoInserts.AddRange(records.Where(r => @group.BelongsToGroup(r)));
            }
        }
        
        public List<IAutoInsertGroup> Build() {
            // Returns a new list on each call, leaving out groups that have no auto-inserts.
            return _autoInsertSuggestions.Where(s => s.AutoInserts.Any()).ToList();
        }
    }
}
