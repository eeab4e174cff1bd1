/*
 * Base class for the inserters. Insert wraps each subclass's Execute with shared steps, while
 * Rollover calls Execute alone. Insert clears HasRolledOver, opens the WIP workbook for firm
 * selections, and copies Links, title and type onto the selection. It then runs Execute,
 * optionally adds index links, and closes the workbook when it was locked. On failure it logs the
 * error, releases the index sheet and workbook, and rethrows, except for
 * InserterPreventReleaseException, which it only rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Serilog;

using Workpapers.Next.Common;
using Workpapers.Next.Import;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Inserters
{
    /// <summary>
    /// Insert's catch recognises this type and rethrows it without logging it or releasing index
    /// and wb.
    /// </summary>
    public class InserterPreventReleaseException : Exception
    {
        public InserterPreventReleaseException(string message) : base(message)
        {
        }
    }

    public abstract partial class WorkpaperRecordInserter
    {
        /// <summary>
        /// Read once, when the inserter is constructed, so a lock applied or removed later does not
        /// change whether Insert closes the workbook.
        /// </summary>
        private readonly bool _lockedWorkbook = SheetUtils.IsWorkbookLocked();

        public async Task<WorkpaperRecord> Insert(InserterParams param, Workbook wb, Worksheet index, bool createIndexLinks = true)
        {
            DateTime start = DateTime.Now;
            try
            {
                AppState.SetStatusBar("Importing...");
                param.WorkpaperRecord.HasRolledOver = false;
                _Worksheet ipws = param.SelectionResult.TargetSheet;
                // For firm selections the WIP file path is looked up by archive id, and that
                // workbook replaces wb for Execute and for the close step.
                if (param.SelectionResult.WorkbookType == WorkbookType.Firm)
                {
                    string wipPath = await WipJobRepository.GetFilePath(AppState.WorkbookConfig.ArchiveId);
                    wb = WorkbookUtils.OpenWorkbook(AddinModule.CurrentInstance.ExcelApp, wipPath, out _);
                    ipws = wb.GetSheetFromName("Index");
                }
                // Copied onto the selection before Execute, so it sees the record's current Links,
                // title and type.
                param.SelectionResult.Links = param.WorkpaperRecord.Links;
                param.SelectionResult.Title = param.WorkpaperRecord.VisibleTitle;
                param.SelectionResult.Type = param.WorkpaperRecord.WPType;

                start.TimeLog("LogTimes: Pre-action");

                // The new InserterParams holds the same references, so changes Execute makes to
                // WorkpaperRecord are the ones returned at the end.
                await Execute(
                              new InserterParams(param.SelectionResult,
                                                 param.WorkpaperRecord,
                                                 param.Config,
                                                 param.InsertRow,
                                                 param.TemplateRow,
                                                 param.Columns),
                              wb,
                              index);

                start.TimeLog("LogTimes: Post-action");

                // Index links are built from the target sheet only after Execute has written its
                // row.
                if (createIndexLinks)
                {
                    LinkService.AddLinksToIndex(param.Config.ApplicationType.Mode, param.SelectionResult.TargetSheet, index);
                }

                // When locked, wb is closed after the insert, including a WIP workbook opened
                // above.
                if (_lockedWorkbook)
                {
                    WorkbookUtils.CloseWorkbook(ref wb);
                }
            }
            catch(Exception ex)
            {
                if (!(ex is InserterPreventReleaseException))
                {
                    Log.Logger.AddThreadDetails().Error(ex, "Error in WorkpaperRecordInserter.Insert");
                    ComHelper.ReleaseCom(ref index);
                    ComHelper.ReleaseCom(ref wb);
                }

                throw; // InserterPreventReleaseException allows us to throw an exception to prevent us releasing COM objects once already done deeper in the process.
            }
           
            return param.WorkpaperRecord;
        }

        /// <summary>
        /// None of Insert's extra steps run here: HasRolledOver is not reset, no WIP workbook is
        /// opened, no index links are added, nothing is closed, and nothing is released on error.
        /// </summary>
        public async Task Rollover(InserterParams param, Workbook wb, Worksheet index)
        {
            AppState.SetStatusBar("Inserting...");
            await Execute(param, wb, index);
        }
    }

    /// <summary>
    /// Holds the inputs an inserter needs; the properties cannot be reassigned, but the objects
    /// they refer to can change.
    /// </summary>
    public class InserterParams
    {
        public InserterParams(
            WorkpaperSelectionResult selectionResult, WorkpaperRecord workpaperRecord, WorkbookConfig config, int insertRow, int templateRow, List<ColumnInfo> columns)
        {
            SelectionResult = selectionResult;
            WorkpaperRecord = workpaperRecord;
            InsertRow = insertRow;
            TemplateRow = templateRow;
            Columns = columns;
            Config = config;
        }

        public WorkpaperSelectionResult SelectionResult { get; }
        public WorkpaperRecord WorkpaperRecord { get; }
        public WorkbookConfig Config { get; }
        public int InsertRow { get; }
        public int TemplateRow { get; }
        public List<ColumnInfo> Columns { get; }
    }
}
