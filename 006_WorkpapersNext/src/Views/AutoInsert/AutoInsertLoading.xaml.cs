/*
 * A WPF control that runs a list of auto-insert records against a destination workbook and shows
 * progress, the resulting log and any error through bindable properties. When loaded it may open
 * an import workbook, then downloads templates while reporting to the first progress bar, then
 * executes the inserts inside a loader while reporting to the second. Failures are logged and
 * shown through Error, and the import workbook is closed afterwards unless it was already open.
 * Unloading disposes the parameters, and the close button sends a cancelled selection result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Markup;
using Microsoft.Office;
using Serilog;
using Serilog.Events;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.AutoInserts;
using Workpapers.Next.Utilities.AutoInserts.Model;
using Keen.Core;
using MessageBox = System.Windows.MessageBox;
using System.IO.Compression;
using Clipboard = System.Windows.Clipboard;
using Environment = System.Environment;
using Point = System.Windows.Point;
using WorkbookUtils = Workpapers.Next.Common.WorkbookUtils;

namespace Workpapers.Next.Views.AutoInsert
{
    /// <summary>
    /// Interaction logic for AutoInsertLoading.xaml
    /// </summary>
    public partial class AutoInsertLoading : UserControl, INotifyPropertyChanged
    {
        private readonly List<AutoInsertRecord> _autoInserts;
        private AutoInsertUiParameters _parameters;
        /// <summary>
        /// Copied from the parameters at construction; when null, no import workbook is opened and
        /// the processor receives null.
        /// </summary>
        private readonly WorkbookName? _importWorkbookName;

        private bool _finishedMode;

        /// <summary>
        /// Every setter here raises PropertyChanged so that the XAML bindings set up through
        /// DataContext refresh.
        /// </summary>
        public bool FinishedMode
        {
            get => _finishedMode;
            set
            {
                _finishedMode = value;
                OnPropertyChanged(nameof(FinishedMode));
            }
        }

        private double _progress;

        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        private bool _inProgress;

        public bool InProgress
        {
            get => _inProgress;
            set
            {
                _inProgress = value;
                OnPropertyChanged(nameof(InProgress));
            }
        }
        private double _step2Progress;

        public double Step2Progress
        {
            get => _step2Progress;
            set
            {
                _step2Progress = value;
                OnPropertyChanged(nameof(Step2Progress));
            }
        }

        private bool _step2InProgress;

        public bool Step2InProgress
        {
            get => _step2InProgress;
            set
            {
                _step2InProgress = value;
                OnPropertyChanged(nameof(Step2InProgress));
            }
        }



        private string _logOutput;

        public string LogOutput
        {
            get => _logOutput;
            set
            {
                _logOutput = value;
                OnPropertyChanged(nameof(LogOutput));
            }
        }

        /// <summary>
        /// This has no setter, so the Error setter raises change notifications for both Error and
        /// IsError.
        /// </summary>
        public bool IsError => !String.IsNullOrEmpty(Error);

        private string _error;
        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(IsError));
            }
        }

        /// <summary>
        /// The Excel application comes from the add-in instance and is cast once, when the field is
        /// initialised.
        /// </summary>
        private readonly global::Microsoft.Office.Interop.Excel._Application _app = (global::Microsoft.Office.Interop.Excel._Application)AddinModule.CurrentInstance.ExcelApp;
        public AutoInsertLoading(List<AutoInsertRecord> autoInserts, AutoInsertUiParameters parameters)
        {
            InitializeComponent();
            // This binds the XAML to this control's own properties.
            this.DataContext = this;

            _autoInserts = autoInserts;
            _parameters = parameters;
            _importWorkbookName = _parameters.ImportWorkbookName;
        }


        private async Task StartInsert()
        {
            // The check runs before any flag is set or workbook opened, so returning here leaves
            // the view untouched. A null import name compares unequal to a non-null destination
            // name.
            if(_importWorkbookName?.Name == ((global::Microsoft.Office.Interop.Excel.Workbook)_parameters.DestinationWorkbook).Name)
            {
                MessageBox.Show("Cannot import opening balances from oneself." );
                return;
            }

            InProgress = true;
            Step2InProgress = false;

            // A Progress<double> created on the UI thread posts each report back to that thread,
            // so both steps can report from background work.
            Progress<double> progress = new Progress<double>(v => Progress = v);
            Progress<double> progress2 = new Progress<double>(v => Step2Progress = v);

            global::Microsoft.Office.Interop.Excel.Workbook importWorkbook = null;
            
            // This stays false if no import workbook is requested or the open throws, so finally
            // still calls CloseWorkbook with importWorkbook possibly null.
            bool alreadyOpen = false;
            try
            {
                // The pauser and the processor are disposed when the try block exits, whether or
                // not it throws. The processor goes first, then the pauser, and only then does
                // finally close the workbook.
                using var _ = new ExcelUiPauser().Pause();
                importWorkbook = _importWorkbookName == null ? null : WorkbookUtils.OpenWorkbook(_app, (WorkbookName)_importWorkbookName, out alreadyOpen, true);
                using var main = new AutoInsertProcessor(_autoInserts, _parameters.DestinationWorkbook,
                    importWorkbook);
                Log.Verbose("Starting download of templates.");
                await main.DownloadTemplates(_parameters.DestinationConfig.Period, progress);
                // This switches the view to the second step before execution starts. The await
                // Task.Delay yields for 100 ms first.
                Step2InProgress = true;
                await Task.Delay(100);
                string result = null;
                // The result is captured through the closure because the loader takes a delegate
                // with no return value.
                await UIUtils.RunLoaderAsync(async () => { result = await main.Execute(progress2); }, "Execute Auto Inserts");
                // InProgress is cleared only on success. After an exception it stays true
                // alongside the error text.
                InProgress = false;
                LogOutput = result;

                FinishedMode = true;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error on import balance");
                // Setting Error also makes IsError true for the view.
                Error = ex.GetBestMessage();
            }
            finally
            {
                if(!alreadyOpen)
                {
                    Log.Verbose("Closing and releasing last workbook.");
                    WorkbookUtils.CloseWorkbook(ref importWorkbook);
                }
            }
        }

        private void Cleanup()
        {
            // This runs from the Unloaded handler.
            _parameters.Dispose();
        }

        private async void AutoInsertLoading_OnLoaded(object sender, RoutedEventArgs e)
        {
            await StartInsert();
        }

        private void AutoInsertLoading_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Cleanup();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Any failure in sending the cancelled result is only logged, because an async void
        /// handler has no caller to rethrow to.
        /// </summary>
        private async void Close_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await Utils.HandleUiResponse(new WorkpaperSelectionResult {WorkpaperType = WorkpaperType.SelectionCancelled});
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error closing task pane.");
            }
        }
    }
}
