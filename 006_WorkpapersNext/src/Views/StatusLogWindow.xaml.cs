using System.Collections.Generic;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Lists the status log of one index record, oldest first, as StatusLogRepository gives it.
    /// </summary>
    public partial class StatusLogWindow
    {
        public IEnumerable<StatusLog> Logs { get; }

        public StatusLogWindow(IEnumerable<StatusLog> logs)
        {
            Logs = logs;
            DataContext = this;
            InitializeComponent();
        }
    }
}
