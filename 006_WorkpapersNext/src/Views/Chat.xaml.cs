/*
 * Shows one index record's status log as a chat and lets the user post to it. Reading and posting
 * each open a StatusLogRepository on the active workbook and release that workbook's COM reference
 * afterwards. Any failure is logged and shown through Error rather than thrown. After each post
 * attempt the log is read again, so a new post appears in the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// The conversation kept in the workbook for one index record: its status log, with posts
    /// added as log entries of type Post by the signed-in user.
    /// </summary>
    internal partial class Chat : IDeferredActivate, INotifyPropertyChanged
    {
        private readonly WorkpaperRecord _record;
        private IEnumerable<StatusLog> _logs;
        private string _error;

        public string Title => _record.VisibleTitle;

        public IEnumerable<StatusLog> Logs
        {
            get => _logs;
            private set
            {
                _logs = value;
                OnPropertyChanged(nameof(Logs));
            }
        }

        /// <summary>
        /// Raises no notice by itself; Post_Click raises one after clearing it.
        /// </summary>
        public string NewMessage { get; set; }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public Chat(WorkpaperRecord record)
        {
            _record = record;
            DataContext = this;
            InitializeComponent();
            // Loaded during construction; a read error shows in Error instead of stopping the view
            // from opening.
            LoadLogs();
        }

        /// <summary>
        /// Called once the pane is on show, so the message box can take the focus.
        /// </summary>
        public void Activate()
        {
            MessageText.Focus();
        }

        private void LoadLogs()
        {
            // The log is read from whichever workbook is active at the time.
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            try
            {
                using (var repository = new StatusLogRepository(workbook))
                {
                    // A workbook without a status log sheet gives an empty list rather than an
                    // error.
                    Logs = repository.GetWorksheet() == null ? Enumerable.Empty<StatusLog>() : repository.GetLogs(_record);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading the chat of {Record}", _record);
                Error = ex.GetBestMessage();
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbook, "workbook", false);
            }
        }

        private void Post_Click(object sender, RoutedEventArgs e)
        {
            // A blank or white-space message posts nothing and does not reload.
            if (string.IsNullOrWhiteSpace(NewMessage))
            {
                return;
            }

            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            try
            {
                // UniqueRef joins Links and Ref with an underscore: Links "A1" and Ref "3" give
                // "A1_3". UpdatedTime is local time.
                var post = new StatusLog
                {
                    WorkpaperType = _record.WPType,
                    UniqueRef = $"{_record.Links}_{_record.Ref}",
                    UpdatedBy = Utils.Username(),
                    UpdatedTime = DateTime.Now,
                    LogType = LogType.Post,
                    Content = NewMessage
                };
                new StatusLogRepository(workbook).Create(post, true);

                // Cleared only when the post succeeds, so a failed post keeps the text for another
                // try.
                NewMessage = string.Empty;
                OnPropertyChanged(nameof(NewMessage));
                Error = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error posting to the chat of {Record}", _record);
                Error = ex.GetBestMessage();
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbook, "workbook", false);
            }

            // Runs even after a failed post. LoadLogs sets Error only when it fails itself, so a
            // post error stays on show unless the read fails too.
            LoadLogs();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Hides the pane; any unposted text is not kept.
            Utils.GetMainPane()?.HidePanel();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
