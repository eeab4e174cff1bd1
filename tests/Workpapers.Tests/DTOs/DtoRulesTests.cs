/*
 * Tests for the rules the DTO layer keeps in its helpers and computed properties. They cover
 * classification sides and sections, entity-type and role lookups, journal lines, export flags,
 * index rows, linked-record reconciliation, rendered columns, SettableValue, model validity,
 * ledger debit and credit, and user names. Each test builds DTOs inline and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.AuditHistories;
using Workpapers.Next.DTOs.Binders;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Export;
using Workpapers.Next.DTOs.Journals;
using Workpapers.Next.DTOs.LedgerReports;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Workpapers;
using Workpapers.Next.DTOs.Workpapers.SourceData;
using Workpapers.Next.DTOs.Worksheets;
using Xunit;

namespace Workpapers.Tests.DTOs
{
    public class DtoRulesTests
    {
        /// <summary>
        /// A minimal IClassification, so WhereIsInLocation can run over an in-memory IQueryable.
        /// </summary>
        private class Row : IClassification
        {
            public Classification Classification { get; set; }
        }

        // Classification helpers.
        [Theory]
        [InlineData(Classification.Asset, LedgerSide.Debit, TrialBalanceSection.BalanceSheet)]
        [InlineData(Classification.Equity, LedgerSide.Credit, TrialBalanceSection.BalanceSheet)]
        [InlineData(Classification.Revenue, LedgerSide.Credit, TrialBalanceSection.ProfitAndLoss)]
        [InlineData(Classification.Other, LedgerSide.Debit, TrialBalanceSection.ProfitAndLoss)]
        public void Classification_GivesLedgerSideAndSection(Classification classification, LedgerSide side, TrialBalanceSection section)
        {
            // Asset and Other are expected on the debit side, Equity and Revenue on the credit
            // side, and Other is expected in profit and loss alongside Revenue.
            Assert.Equal(side, classification.GetLedgerSide());
            Assert.Equal(section, classification.GetLocation());
            Assert.True(classification.IsInLocation(section));
        }

        [Fact]
        public void Classification_UnspecifiedHasNoLedgerSideAndQueriesSplitBySection()
        {
            // Unspecified has no ledger side, so asking for one throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Classification.Unspecified.GetLedgerSide());

            var accounts = new[] { Classification.Asset, Classification.Liability, Classification.COGS }
                .Select(c => new Row { Classification = c }).ToList();
            // Of the asset, liability and COGS rows, only COGS is expected in profit and loss.
            var profitAndLoss = accounts.AsQueryable().WhereIsInLocation(TrialBalanceSection.ProfitAndLoss).ToList();
            Assert.Equal(Classification.COGS, Assert.Single(profitAndLoss).Classification);
        }

        // Entity-type helpers; EntityType on the DTOs is the enum.
        [Fact]
        public void EntityType_ConvertsToDtoAndReadsAsTheEnum()
        {
            // UnitTrust converts to id 2, a spaced display name and the Trust workpaper type,
            // while Individual maps to SoleTrader.
            var dto = EntityTypeHelpers.ConvertToEntityTypeDto(EntityType.UnitTrust);
            Assert.Equal(2, dto.Id);
            Assert.Equal("Unit Trust", dto.Name);
            Assert.Equal(WorkpaperEntityType.Trust, dto.WorkpaperEntityType);
            Assert.Equal(WorkpaperEntityType.SoleTrader, EntityTypeHelpers.ConvertToEntityTypeDto(EntityType.Individual).WorkpaperEntityType);

            // The JSON number 6 reads into the EntityType enum as SuperannuationFund.
            var file = JsonConvert.DeserializeObject<AccountingFileDto>("{\"EntityType\":6}");
            Assert.Equal(EntityType.SuperannuationFund, file.EntityType);
        }

        [Theory]
        [InlineData("WRITE access", ServiceAccountRole.WriteAccess)]
        [InlineData("owner", null)]
        public void ServiceAccountRole_FoundByDescription(string description, ServiceAccountRole? role)
        {
            // "WRITE access" finds WriteAccess despite its casing, and "owner" yields null rather
            // than an exception.
            Assert.Equal(role, description.GetServiceAccountRole());
        }

        // Journal lines.
        [Fact]
        public void JournalLine_BalanceAndAccountIdentity()
        {
            // A zero balance with no quantity has no balance, but a quantity alone is enough.
            Assert.False(new JournalLineCreateModel { Balance = 0, Quantity = null }.HasBalance);
            Assert.True(new JournalLineCreateModel { Balance = null, Quantity = 2 }.HasBalance);

            // The setters trim trailing spaces from the account number and turn the empty name and
            // system id into null.
            var account = new MappingSourceAccountModel { AccountNo = "400  ", AccountName = "", SourceAccountSystemId = "" };
            Assert.Equal("400", account.AccountNo);
            Assert.Null(account.AccountName);
            Assert.Null(account.SourceAccountSystemId);

            Assert.True(JournalType.ImportedOpeningBalance.IsImportJournal());
            // ImportedOpeningBalance counts as an import journal unless excludeOpening is passed.
            Assert.False(JournalType.ImportedOpeningBalance.IsImportJournal(excludeOpening: true));
            Assert.False(JournalType.ImportedTransaction.IsExportable());
            Assert.False(JournalType.BalancingJournal.IsEditable());

            Assert.Equal("Balancing Journal: J1", new JournalWithReportLinesDto { JournalType = JournalType.BalancingJournal, JournalNo = "J1" }.ToString());
            // With no journal type set, the text before ": " is empty.
            Assert.Equal(": J2", new JournalWithReportLinesDto { JournalNo = "J2" }.ToString());
        }

        // Export offsets.
        [Fact]
        public void ExportAuditHistory_ShiftsTheDateByTheUsersOffset()
        {
            var history = new AuditHistoryDto
            {
                Date = new DateTime(2024, 6, 30, 20, 0, 0),
                Message = "Status changed",
                User = new UserUltraLightDto { GivenName = "Ann", Surname = "Lee" }
            };

            var export = new ExportAuditHistoryDto(history, TimeSpan.FromHours(10));

            // A ten-hour offset moves 20:00 to 06:00 on the next day. The user becomes given name
            // and surname joined by a space, and a history with no user gives a null user.
            Assert.Equal(new DateTime(2024, 7, 1, 6, 0, 0), export.Date);
            Assert.Equal("Ann Lee", export.User);
            Assert.Null(new ExportAuditHistoryDto(new AuditHistoryDto(), TimeSpan.Zero).User);
        }

        // Only a section without an id holds the general records; a record with notes alone is
        // printed.
        [Fact]
        public void Export_GeneralSectionAndNotesOnlyRecords()
        {
            // A binder whose only section has an id leaves IncludeIndex false.
            Assert.False(new ExportBinderDto { BinderSections = new List<ExportBinderSectionDto> { new ExportBinderSectionDto { Id = Guid.NewGuid() } } }.IncludeIndex);
            Assert.True(new ExportWorkpaperRecordDto { Notes = "Agreed to the bank statement" }.ShouldIncludeInPdf);
        }

        [Fact]
        public void ExportFlags_TreatMissingListsAsEmpty()
        {
            var record = new ExportWorkpaperRecordDto { Hyperlinks = null };
            // A null hyperlink list and an unset document list both read as false. NotesAndQueries
            // accepts an Add without setup, yet a default matter added to it does not make
            // HasReviewPoints true.
            Assert.False(record.HasHyperlinks);
            Assert.False(record.HasDocuments);
            record.NotesAndQueries.Add(new ExportMatterDto());
            Assert.False(record.HasReviewPoints);

            // IncludeGeneralSection is false for a null list and true once one section lacks an
            // id.
            Assert.False(new ExportBinderDto { BinderSections = null }.IncludeGeneralSection);
            Assert.True(new ExportBinderDto { BinderSections = new List<ExportBinderSectionDto> { new ExportBinderSectionDto(), new ExportBinderSectionDto { Id = Guid.NewGuid() } } }.IncludeGeneralSection);

            // FullPath prefixes the folder's lower-case name and a slash; with the folder left at
            // its default, the upload path stands alone.
            Assert.Equal("binder/a.pdf", new UploadedFileDto { Folder = UploadFolder.Binder, UploadPath = "a.pdf" }.FullPath);
            Assert.Equal("a.pdf", new UploadedFileDto { UploadPath = "a.pdf" }.FullPath);
        }

        // IndexAccountsViewRow.
        [Fact]
        public void IndexAccountsViewRow_HierarchyAndTotalRows()
        {
            var header = new IndexAccountsViewRow { Id = "A", Hierarchy = new List<string> { "A" } };
            var child = new IndexAccountsViewRow { Id = "B", ParentId = "A", Hierarchy = new List<string> { "A", "B" } };
            Assert.True(child.IsChildOf(header));
            Assert.False(header.IsChildOf(child));
            // IsChildOf holds only from child to header, and passing null gives false rather than
            // an exception.
            Assert.False(child.IsChildOf(null));

            var total = new IndexAccountsViewRow { Id = "T", ParentId = "A", IsTotal = true, Hierarchy = new List<string> { "A", "T" } };
            // Assigning the header rewrites the total's first hierarchy entry from "A" to
            // "TotalA", after which it no longer counts as A's child even though ParentId is still
            // "A".
            total.AssignHeaderRecordToTotalRow(new[] { header });
            Assert.Equal(new[] { "TotalA", "T" }, total.Hierarchy);
            Assert.False(total.IsChildOf(header));

            // A row built from a custom total takes the DTO's id as its only hierarchy entry.
            var custom = new IndexAccountsViewRow(new CustomTotalRowDto { Id = "C", DisplayName = "Net", Type = TotalRowType.CalculationPercentage });
            Assert.True(custom.IsCustom && custom.IsPercentage && custom.DisplayNameShouldBeBold);
            Assert.Equal(new[] { "C" }, custom.Hierarchy);
        }

        // LinkedWorkpaperRecord.
        [Fact]
        public void LinkedWorkpaperRecord_ReconcilesByItsOption()
        {
            // The field and the external source hold different values and statuses, so each option
            // shows which one the record reads: Field gives 12 and Reconciled, and External gives
            // 5 and Pending.
            var field = new KeyValueDto { Value = 12m, Status = ReconciliationStatus.Reconciled };
            var record = new LinkedWorkpaperRecord { ReconciliationField = field, ReconciliationAmount = 5m, ExternalReconciliationStatus = ReconciliationStatus.Pending };

            record.ReconciliationOption = ReconciliationOption.Field;
            Assert.Equal(12m, record.ReconciliationValue);
            Assert.Equal(ReconciliationStatus.Reconciled, record.ReconciliationStatus);
            Assert.True(record.UseReconciliationStatus && record.IsFieldReconciliationValue);

            record.ReconciliationOption = ReconciliationOption.External;
            Assert.Equal(5m, record.ReconciliationValue);
            Assert.Equal(ReconciliationStatus.Pending, record.ReconciliationStatus);
            Assert.True(record.UseReconciliationStatus && record.IsExternalReconciliationValue);

            // Value also reads ReconciliationAmount, but turns UseReconciliationStatus off; with
            // no option there is no value at all.
            record.ReconciliationOption = ReconciliationOption.Value;
            Assert.Equal(5m, record.ReconciliationValue);
            Assert.False(record.UseReconciliationStatus);

            record.ReconciliationOption = null;
            Assert.Null(record.ReconciliationValue);
        }

        // RenderedColumnDto.
        [Fact]
        public void RenderedColumns_SortAndSplitAdjustmentColumns()
        {
            var second = new RenderedColumnDto { SortOrder = 2 };
            var first = new RenderedColumnDto { SortOrder = 1, SplitAdjustmentJournals = true };

            // The column marked SplitAdjustmentJournals adds Imported and Adjustment columns ahead
            // of the inputs. The inputs follow in SortOrder with a null subset, and they are the
            // same instances that were passed in.
            var columns = RenderedColumnDto.BuildColumns(new List<RenderedColumnDto> { second, first });

            Assert.Equal(new RenderedColumnSubset?[] { RenderedColumnSubset.Imported, RenderedColumnSubset.Adjustment, null, null }, columns.Select(c => c.Subset));
            Assert.Same(first, columns[2]);
            Assert.Same(second, columns[3]);
        }

        // SettableValue.
        [Fact]
        public void SettableValue_TellsUnsetFromSetNull()
        {
            SettableValue<string> unset = default;
            // default is unset, while the conversion from null gives a set value holding null; the
            // two differ in hash code.
            SettableValue<string> setNull = (string)null;
            SettableValue<int?> number = 4;

            Assert.True(unset.Unset);
            Assert.True(setNull.Set);
            Assert.Equal("Unset", unset.ToString());
            Assert.NotEqual(unset.GetHashCode(), setNull.GetHashCode());
            // Equality with a plain value compares the held value: the set null equals null but
            // not "x", and the set 4 equals 4 and converts back to 4.
            Assert.True(setNull.Equals(null));
            Assert.False(setNull.Equals("x"));
            Assert.True(number.Equals(4));
            Assert.Equal(4, (int?)number);
        }

        // IsValid models.
        [Fact]
        public void IsValid_NeedsSomethingToSave()
        {
            // A whitespace-only name plus the IfNegative and Revert flags is not enough to save,
            // while a padded name is.
            Assert.False(new TransientAccountPropertiesUpdateModel { AccountName = "  ", IfNegative = true, Revert = true }.IsValid);
            Assert.True(new TransientAccountPropertiesUpdateModel { AccountName = " Cash " }.IsValid);
            Assert.True(new TransientAccountPropertiesCreateModel { AccountTypeId = 3 }.IsValid);

            // An empty notes string does not make a binder record valid, but a flag set to false
            // does.
            Assert.False(new BinderAccountRecordModel { Notes = "" }.IsValid());
            Assert.True(new BinderAccountRecordModel { Flag = false }.IsValid());
        }

        [Fact]
        public void HeaderMatch_NeedsAPositiveMasterAccount()
        {
            Assert.Equal(5, HeaderMatchModel.MatchToMasterAccount(5).MasterAccountId);
            // Zero is rejected with ArgumentOutOfRangeException naming masterAccountId.
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => HeaderMatchModel.MatchToMasterAccount(0));
            Assert.Equal("masterAccountId", error.ParamName);
        }

        // LedgerRow debit/credit.
        [Theory]
        [InlineData(50, 50, null)]
        [InlineData(-30, null, 30)]
        [InlineData(0, null, null)]
        public void LedgerRow_SplitsTheBalance(int balance, int? debit, int? credit)
        {
            // A positive balance shows as a debit, a negative one as a credit of its size (-30
            // gives credit 30), and zero as neither.
            var row = new LedgerRow { Balance = balance };
            Assert.Equal((decimal?)debit, row.Debit);
            Assert.Equal((decimal?)credit, row.Credit);
        }

        // User names.
        [Fact]
        public void User_ShowsByFullName()
        {
            var user = new UserLightDto { GivenName = "Ann", Surname = "Lee" };
            Assert.Equal("Ann Lee", user.ToString());
            // With no given name, the separating space stays, leaving the full name with a leading
            // space.
            Assert.Equal(" Lee", new UserUltraLightDto { Surname = "Lee" }.FullName);
        }
    }
}
