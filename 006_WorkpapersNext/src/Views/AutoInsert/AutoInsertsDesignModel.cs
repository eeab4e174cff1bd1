/*
 * Builds fixed sample data for the auto-insert screen: five worksheet templates, auto-insert
 * groups made from them, an error message and two loading flags. The static lists are built once,
 * when the class is first used. Each instance then points Worksheets at the shared template list
 * and fills WorksheetsToAdd from the shared group list. The groups are two sections and five
 * accounts. Their records find templates by reference or add opening-balance comments, links and a
 * copy entry.
 */
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.AutoInserts.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Workpapers.Next.Views.AutoInsert
{
    public class AutoInsertsDesignModel
    {
        /// <summary>
        /// Nothing here assigns this command, so it stays null unless a caller sets it.
        /// </summary>
        public ICommand NoThanksCommand { get; set; }

        /// <summary>
        /// These are plain fields, and IsLoading reads them each time it is evaluated.
        /// </summary>
        public bool WorksheetsLoading = false;
        public bool SuggestionsLoading = false;

		/// <summary>
		/// For example, WorksheetsLoading false and SuggestionsLoading true gives true; only both
		/// false gives false.
		/// </summary>
		public bool IsLoading => WorksheetsLoading || SuggestionsLoading;
        /// <summary>
        /// Error starts as non-empty text, so a new instance reports IsError as true until Error is
        /// set to null or empty.
        /// </summary>
        public bool IsError => !string.IsNullOrEmpty(Error);

        /// <summary>
        /// This refers to the static list itself, so every instance shares the same template
        /// objects.
        /// </summary>
        public IEnumerable<WorkpaperTemplateDetailed> Worksheets { get; set; } = SampleTemplates;

        public string Error { get; set; } = "Test error...";

        /// <summary>
        /// The collection copies the group list, so adding or removing groups changes only this
        /// instance, while the group objects stay shared.
        /// </summary>
        public ObservableCollection<IAutoInsertGroup> WorksheetsToAdd { get; set; } = new ObservableCollection<IAutoInsertGroup>(SampleAutoInserts);

        /// <summary>
        /// This must stay declared above SampleAutoInserts, since static initializers run in text
        /// order and the groups look templates up here. Each Reference must stay unique, because
        /// Single throws when zero or several templates match. Ids are new Guids on every run.
        /// </summary>
        private static readonly List<WorkpaperTemplateDetailed> SampleTemplates = new List<WorkpaperTemplateDetailed>
        {
            new WorkpaperTemplateDetailed { Id = Guid.NewGuid(), Reference = "A1", Title = "Checklist" },
            new WorkpaperTemplateDetailed { Id = Guid.NewGuid(), Reference = "A2", Title = "Review Notes" },
            new WorkpaperTemplateDetailed { Id = Guid.NewGuid(), Reference = "B1", Title = "Job Budget" },
            new WorkpaperTemplateDetailed { Id = Guid.NewGuid(), Reference = "C1", Title = "Bank Reconciliation" },
            new WorkpaperTemplateDetailed { Id = Guid.NewGuid(), Reference = "C2", Title = "Trade Debtors" }
        };

        /// <summary>
        /// Pairs the account's own record (level 2, Line_1 formatting) with a parent record (level
        /// 1, Header_1 formatting). Accounts that pass the same parentId each still get a separate
        /// parent record object.
        /// </summary>
        private static AutoInsertAccount CreateAutoInsertAccount(
            string sortId,
            string name,
            string parentId,
            string parentName,
            List<AutoInsertRecord> records)
        {
            var autoInsert = new AutoInsertAccount(
                new WorkpaperRecord { SortId = sortId, Mode = "AddC", Level = 2, AccountName = name, Formatting = "Line_1" },
                new WorkpaperRecord { SortId = parentId, Mode = "AddC", Level = 1, AccountName = parentName, Formatting = "Header_1" })
            {
                // The records are attached after the constructor has run, by the object
                // initializer.
                AutoInserts = records
            };
            return autoInsert;
        }

        private static readonly List<IAutoInsertGroup> SampleAutoInserts = new List<IAutoInsertGroup>
        {
            new AutoInsertSection("A")
            {
                AutoInserts = new List<AutoInsertRecord>
                {
                    new TestAutoInsertRecord("A", SampleTemplates.Single(s => s.Reference == "A1")),
                    new TestAutoInsertRecord("A", SampleTemplates.Single(s => s.Reference == "A2"))
                }
            },
            new AutoInsertSection("B")
            {
                AutoInserts = new List<AutoInsertRecord>
                {
                    new TestAutoInsertRecord("B", SampleTemplates.Single(s => s.Reference == "B1"))
                }
            },
            CreateAutoInsertAccount("Child1", "Bank Account", "Header1", "Assets", new List<AutoInsertRecord>
                {
                    new TestAutoInsertRecord("Child1", "C", SampleTemplates.Single(s => s.Reference == "C1"))
                }
            ),
            CreateAutoInsertAccount("Child1a", "Savings Account", "Header1", "Assets", new List<AutoInsertRecord>
                {
                    new TestAutoInsertRecord("Child1", "C", SampleTemplates.Single(s => s.Reference == "C1"), rollover: true)
                }
            ),
            CreateAutoInsertAccount("Child2", "Trade Debtors", "Header1", "Assets", new List<AutoInsertRecord>
                {
                    new TestAutoInsertRecord("Child2", "C", SampleTemplates.Single(s => s.Reference == "C2")),
                    TestAutoInsertRecord.CreateOpeningBalanceStandaloneTest(WorkpaperType.Comment, "$1,200 of the debtors is to be repaid by a related entity on 30 June 2019")
                }
            ),
            CreateAutoInsertAccount("Child3", "Inter-Entity Loan", "Header2", "Loans", new List<AutoInsertRecord>
                {
                    TestAutoInsertRecord.CreateOpeningBalanceStandaloneTest(WorkpaperType.Link, "c:/clients/CX342/docs/loansmatrix.xlsx")
                }
            ),
            CreateAutoInsertAccount("Child4", "Prepayments", "Header1", "Assets", new List<AutoInsertRecord>
                {
                    TestAutoInsertRecord.CreateOpeningBalanceCopyEntirety("Child4", "C", "Prepayments Calculator"),
                    TestAutoInsertRecord.CreateOpeningBalanceStandaloneTest(WorkpaperType.Link, "c:/clients/CX342/docs/insurance statement.xlsx")
                }
            )
        };
    }
}
