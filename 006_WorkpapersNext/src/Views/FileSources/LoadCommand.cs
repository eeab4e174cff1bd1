/*
 * Loads the selected accounting file into the active workbook. The view model's choices are copied
 * into a ConnectionSelectionDetails, and a Cirrus connection must first be confirmed in a
 * CirrusData dialog. Then, behind a loader with Excel's UI paused, the code either marks Excel as
 * the source or fetches client details and writes software, client, period and import-mode values
 * into the workbook, refreshes the trial balance and starts auto inserts. The pane is hidden
 * afterwards only when no error occurred and auto inserts were not started.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.Cirrus;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.Views.FileSources
{
    public class LoadCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public LoadCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override async void Execute(object parameter)
        {
            AppState.EnsureSynchronisationContextExists();


            // Variance is only requested with comparatives: when ShowComparatives is false,
            // ShowVariance is false whatever the view model holds.
            var details = new ConnectionSelectionDetails
            {
                ConnectionService = _viewModel.ConnectionService,
                AccountingFile = _viewModel.SelectedAccountingFile,
                ShowComparatives = _viewModel.ShowComparatives,
                ShowVariance = _viewModel.ShowComparatives && _viewModel.ShowVariance,
                StartDate = _viewModel.StartDate,
                EndDate = _viewModel.EndDate
            };

            // If ShowDialog returns false or null, the load is cancelled before any error is
            // cleared or workbook touched.
            if (_viewModel.HasCirrusConnection && _viewModel.ConnectionService is CirrusService cirrusService)
            {
                var dataWindow = new CirrusData(details, cirrusService);

                var dataWindowResult = dataWindow.ShowDialog();
                if (dataWindowResult != true)
                    return;
            }

            // Cleared first so that the check after the loader sees only errors from this run.
            _viewModel.ErrorMessage = null;
            // Set to true only when the full load reaches the Index sheet, and then it keeps the
            // pane open.
            var displayAutoInserts = false;

            await UIUtils.RunLoaderAsync(async () =>
            {
                Workbook workbook1 = null, workbook2 = null, workbook3 = null;
                Worksheet index = null;
                using (new ExcelUiPauser().Pause())
                {
                    try
                    {
                        if (_viewModel.HasExcelConnection)
                        {
                            workbook1 = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                            UserActions.UpdateSoftwareDetails(workbook1, null, false, false, null, null);
                            UserActions.SetExcelAsSource(workbook1);
                            
                            // Returns from the lambda only; the finally still releases workbook1,
                            // and with no error and displayAutoInserts false the pane is then
                            // hidden.
                            return;
                        }
                        var clientDetail = await _viewModel.ConnectionService.GetClientDetails(details, _viewModel.Username, _viewModel.Password);
                        // A null result is only logged; loading goes on and the null is passed to
                        // UpdateClientDetails.
                        if (clientDetail == null)
                            Log.Warning("Received null client details");

                        workbook1 = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                        UserActions.UpdateSoftwareDetails(workbook1, details.ConnectionService, details.ShowComparatives, details.ShowVariance,
                            _viewModel.Username, _viewModel.Password, details.CirrusDatasetId, details.CirrusComparativeDatasetId);
                        UserActions.UpdateClientDetails(workbook1, clientDetail);

                        workbook2 = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                        UserActions.UpdatePeriodDates(workbook2, details.EndDate, details.StartDate);
                        // The period is written both to the workbook and to its config, end date
                        // first in both calls.
                        AppState.GetWorkbookConfig(workbook2)
                            .UpdatePeriod(details.EndDate, details.StartDate);
                        // Writes the view model's XpaImportMode into the workbook range named
                        // Cl_XPAImportMode.
                        RangeUtils.UpdateRange(workbook2, "Cl_XPAImportMode", _viewModel.XpaImportMode,
                            UpdateValueType.Value);

                        workbook3 = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                        await WorkpaperService.UpdateDetails(workbook3);
                        await UserActions.RefreshTrialBalance(workbook3, details.ConnectionService);
                        await UserActions.StartAutoInserts();
                        // The Index sheet is activated last, after auto inserts have started.
                        index = SheetUtils.GetSheetFromName(workbook3, "Index");
                        index.Activate();
                        displayAutoInserts = true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure skips the remaining steps, and the message set here also
                        // stops the pane from hiding.
                        Log.Error(ex, ExtensionUtils.GetBestMessage(ex));
                        _viewModel.ErrorMessage = ExtensionUtils.GetBestMessage(ex);
                    }
                    finally
                    {
                        // Every reference is released whether or not it was assigned, the Index
                        // sheet before the workbooks.
                        ComHelper.ReleaseCom(ref index, nameof(index), true);
                        ComHelper.ReleaseCom(ref workbook1, nameof(workbook1), false);
                        ComHelper.ReleaseCom(ref workbook2, nameof(workbook2), false);
                        ComHelper.ReleaseCom(ref workbook3, nameof(workbook3), false);
                    }
                }
            }, "Load Trial Balance Command from Window Pane");

            if (_viewModel.ErrorMessage == null && !displayAutoInserts)
            {
                Utils.GetMainPane().HidePanel();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled when a file is selected, or when Excel is the connection, which needs no
            // file.
            return _viewModel.SelectedAccountingFile != null || _viewModel.HasExcelConnection;
        }
    }
}
