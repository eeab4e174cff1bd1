/*
 * Collects error strings during an operation and turns them into one message for the user. With no
 * errors it returns the success text; otherwise it returns the failure text followed by the
 * errors, optionally also copied to the clipboard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Serilog;

namespace Workpapers.Next.Utilities
{
    public class LogBuilder
    {
        private readonly string _successMessage;
        private readonly string _failureMessage;
        private readonly bool _copyLogToClipboard;
        private readonly List<string> _errors = new List<string>();

        public LogBuilder(string successMessage, string failureMessage, bool copyLogToClipboard = false)
        {
            _successMessage = successMessage;
            _failureMessage = failureMessage;
            _copyLogToClipboard = copyLogToClipboard;
        }

        public void AddError(string error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Example with errors a and b and no clipboard: the failure message, a line break, then a
        /// and b separated by "\n", with no trailing newline. Each call rebuilds the text and, if
        /// enabled, copies it again.
        /// </summary>
        public string GetLogMessage()
        {
            if (!_errors.Any())
            {
                return _successMessage;
            }

            var stringBuilder = new StringBuilder();

            if (_copyLogToClipboard)
            {
                stringBuilder.AppendLine("(Log has been copied to the clipboard)");
                stringBuilder.AppendLine();
            }

            stringBuilder.AppendLine(_failureMessage);
            stringBuilder.Append(string.Join("\n", _errors));

            var failureLogMessage = stringBuilder.ToString();
            if (_copyLogToClipboard)
            {
                try
                {
                    System.Windows.Forms.Clipboard.SetText(failureLogMessage);
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "Error copying log builder to clipboard");
                }
            }

            return failureLogMessage;
        }
    }
}
