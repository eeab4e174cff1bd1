/*
 * Snapshots every clipboard format when constructed and writes the snapshot back when disposed, so
 * code inside a using block can overwrite the clipboard and have the earlier content put back
 * afterwards. The constructor and Dispose share only the backup list. Formats in _crashyFormats
 * are never captured, and failures in either step are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Serilog;

namespace Workpapers.Next.Utilities
{
    public class ClipboardRestore : IDisposable
    {
        private readonly ILogger _logger;
        private readonly List<ClipboardBackup> _clipboardBkp = new List<ClipboardBackup>();
        /// <summary>
        /// Format names skipped during backup, matched case-insensitively; their data is not
        /// present after a restore.
        /// </summary>
        private readonly string[] _crashyFormats = { "EnhancedMetafile" };

        public ClipboardRestore(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Backup runs in the constructor, so the snapshot reflects the clipboard at the moment
            // the object is created.
            DoBackup();
        }

        private void DoBackup()
        {
            try
            {
                var data = Clipboard.GetDataObject();
                if (data != null)
                {
                    var currentFormats = data.GetFormats();
                    foreach (var format in currentFormats)
                    {
                        if (!_crashyFormats.Any(f => f.Equals(format, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // If GetData throws partway through, the formats already added stay in
                            // the list and are still restored by Dispose.
                            _clipboardBkp.Add(new ClipboardBackup { Format = format, Value = data.GetData(format) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred whilst backing up the clipboard.");
            }
            
        }

        public void Dispose()
        {
            if (_clipboardBkp.Any()) // Only do the clipboard restore if something was actually backed up
            {
                try
                {
                    var data = new DataObject();
                    foreach (var clipboardBackup in _clipboardBkp)
                    {
                        data.SetData(clipboardBackup.Format, clipboardBackup.Value);
                    }
                    // Replaces the whole clipboard with the rebuilt object, so anything copied
                    // inside the using block is discarded.
                    Clipboard.SetDataObject(data);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "An error occurred whilst restoring the backed up clipboard.");
                }
            }
        }

        private class ClipboardBackup
        {
            public string Format { get; set; }
            public object Value { get; set; }
        }
    }
}
