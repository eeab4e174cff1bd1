/*
 * Imports opening balances from a prior-year workbook into the workbook that was active when the
 * dialog opened. Browse picks the source file. StartImport then opens it hidden, downloads
 * templates for the TemplatesHouse period, and runs OpeningBalancesMain.Execute on a loader,
 * driving two progress bars and finally showing the returned log. BrowseMode, ReadyMode and
 * FinishedMode select the visible stage, and setting any one of them true clears the other two.
 * The dialog is its own DataContext, so every bound property raises PropertyChanged. Closing
 * releases the destination workbook's COM reference.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.OpeningBalances;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataObject = System.Windows.DataObject;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Workpapers.Next.Views.OpeningBalances
{
    public partial class OpeningBalancesDialog : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Captured once in the constructor; its Period decides which templates DownloadTemplates
        /// fetches.
        /// </summary>
        private Model.TemplatesHouse _destinationHouse;
        /// <summary>
        /// Taken at construction, not when the import starts, so switching workbooks afterwards
        /// does not change the target. It is released in Cleanup.
        /// </summary>
        private Workbook _destinationWorkbook;
        /// <summary>
        /// Full path of the chosen file. Browse sets it just before enabling ReadyMode, and
        /// StartImport opens it.
        /// </summary>
        private string _importWorkbookName;

        private string _destinationSheetName;
        /// <summary>
        /// Browse stores the destination workbook's Name here.
        /// </summary>
        public string DestinationSheetName
        {
            get { return _destinationSheetName; }
            set
            {
                _destinationSheetName = value;
                OnPropertyChanged("DestinationSheetName");
            }
        }

        private string _importSheetName;
        /// <summary>
        /// Browse stores the chosen file's SafeFileName here, which is the name without its folder.
        /// </summary>
        public string ImportSheetName
        {
            get { return _importSheetName; }
            set
            {
                _importSheetName = value;
                OnPropertyChanged("ImportSheetName");
            }
        }

        private bool _browseMode;
        public bool BrowseMode
        {
            get { return _browseMode; }
            set
            {
                _browseMode = value;
                OnPropertyChanged("BrowseMode");
                // The nested setters receive false, so they do not set anything back and the calls
                // end. Setting a mode to false touches nothing else, so all three modes can be
                // false at once.
                if (value)
                {
                    ReadyMode = false;
                    FinishedMode = false;
                }
            }
        }

        private bool _readyMode;
        public bool ReadyMode
        {
            get { return _readyMode; }
            set
            {
                _readyMode = value;
                OnPropertyChanged("ReadyMode");
                if (value)
                {
                    BrowseMode = false;
                    FinishedMode = false;
                }
            }
        }

        private bool _finishedMode;
        public bool FinishedMode
        {
            get { return _finishedMode; }
            set
            {
                _finishedMode = value;
                OnPropertyChanged("FinishedMode");
                if (value)
                {
                    BrowseMode = false;
                    ReadyMode = false;
                }
            }
        }

        private double _progress;
        /// <summary>
        /// Reported by the first Progress&lt;double&gt; while templates download.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private bool _inProgress;
        public bool InProgress
        {
            get { return _inProgress; }
            set
            {
                _inProgress = value;
                OnPropertyChanged("InProgress");
             }
        }

        private double _step2Progress;
        /// <summary>
        /// Reported by the second Progress&lt;double&gt; while Execute runs.
        /// </summary>
        public double Step2Progress
        {
            get { return _step2Progress; }
            set
            {
                _step2Progress = value;
                OnPropertyChanged("Step2Progress");
            }
        }

        private bool _step2InProgress;
        public bool Step2InProgress
        {
            get { return _step2InProgress; }
            set
            {
                _step2InProgress = value;
                OnPropertyChanged("Step2InProgress");
            }
        }

        private string _log;

        public string Log
        {
            get { return _log; }
            set
            {
                _log = value;
                OnPropertyChanged("Log");
            }
        }




        /// <summary>
        /// Field initializers run before the constructor body, so AddinModule.CurrentInstance must
        /// already exist when the dialog is created.
        /// </summary>
        private _Application app = AddinModule.CurrentInstance.ExcelApp;

        public OpeningBalancesDialog()
        {
            // Set before the bindings are attached; assigning DataContext afterwards lets the view
            // read this initial stage.
            BrowseMode = true;
            InitializeComponent();
            DataContext = this;
            _destinationWorkbook = app.ActiveWorkbook;
            _destinationHouse = AppState.TemplatesHouse;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Browse_OnClick(object sender, RoutedEventArgs e)
        {
            
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = @"excel files (*.xls) | *.xls*;";
            dialog.Title = @"Open Prior Year Workbook";
            dialog.Multiselect = false;
            var dlgResult = dialog.ShowDialog();
            // The self-import check runs before the dialog result is checked. It compares full
            // paths against the currently active workbook.
            if (dialog.FileName == app.ActiveWorkbook.FullName)
            {
                MessageBox.Show("Cannot import opening balances from oneself.");
                return;
            }
            if (dlgResult == System.Windows.Forms.DialogResult.OK)
            {
                ImportSheetName = dialog.SafeFileName;
                DestinationSheetName = _destinationWorkbook.Name;
                _importWorkbookName = dialog.FileName;
                ReadyMode = true;
            }
        }

        /// <summary>
        /// An async void event handler; every exception is caught inside, so none escapes to the
        /// dispatcher.
        /// </summary>
        private async void StartImport_OnClick(object sender, RoutedEventArgs e)
        {
            InProgress = true;
            Step2InProgress = false;
            // Progress<T> captures the UI synchronization context when constructed, so these
            // callbacks raise PropertyChanged on the UI thread.
            System.Progress<double> progress = new System.Progress<double>(v => { Progress = v; });
            System.Progress<double> progress2 = new System.Progress<double>(v => { Step2Progress = v; });
            Workbook importWorkbook = null;
            try
            {
                // Turned off during the import; the finally block always restores it.
                app.ScreenUpdating = false;
                importWorkbook = OpenImportWorkbook(_importWorkbookName);
                OpeningBalancesMain main = new OpeningBalancesMain(importWorkbook);
                await main.DownloadTemplates(_destinationHouse.Period, progress);
                Step2InProgress = true;
                // The short await yields to the dispatcher, so the second progress bar can appear
                // before the blocking Execute call begins.
                await System.Threading.Tasks.Task.Delay(30);
                string result = null;
                 // result is assigned inside the delegate passed to UIUtils.RunLoader and read
                 // after it returns.
                 UIUtils.RunLoader(() =>
                {
                     result = main.Execute(importWorkbook, _destinationWorkbook, progress2);
                });
                InProgress = false;
                Log = result;
                FinishedMode = true;
            }
            catch (Exception exception)
            {
                // On failure only the message is shown; the mode flags keep their values, and the
                // finally block still closes the source workbook.
                MessageBox.Show(exception.Message);
            }
            finally
            {
                // Runs on success or failure: closes the source workbook without saving and turns
                // screen updating back on.
                CloseWorkbook(ref importWorkbook);
                app.ScreenUpdating = true;
            }
        }

        private Workbook OpenImportWorkbook(string path)
        {
            Workbook wkb = null;
            // Missing.Value fills each optional COM parameter after the path, so Excel uses its
            // defaults.
            wkb = app.Workbooks.Open(path, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            if (wkb == null)
            {
                MessageBox.Show("Failed to open workbook at " + path + ", cancelling import process.");
                return null;
            }
            // Hides the source workbook's window so the prior-year file is not shown to the user
            // during the import.
            wkb.Windows[1].Visible = false;
            return wkb;
        }

        /// <summary>
        /// Takes the workbook by ref so the caller's variable ends up null after release. Passing
        /// null does nothing.
        /// </summary>
        private void CloseWorkbook(ref Workbook workbook)
        {
            try
            {
                if (workbook != null)
                    workbook.Close(false, Missing.Value, Missing.Value);
                if (workbook != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                workbook = null;
            }
            catch
            {
                //if something caused this to fail, we shouldn't stop the app.
            }
        }

        /// <summary>
        /// Releases only the destination workbook; the import workbook is handled by CloseWorkbook.
        /// </summary>
        private void Cleanup()
        {
            if (_destinationWorkbook != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_destinationWorkbook);
                _destinationWorkbook = null;
            }
        }





        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every property setter with the property's name so the bindings refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Closing is where the destination workbook's COM reference is released.
        /// </summary>
        private void OpeningBalancesDialog_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Cleanup();
        }
    }
}
