// Stand-in for Add-in Express (AddinExpress.MSO): ADXTaskPane, an Office custom task pane, and its
// instance shown in one host window. Showing and hiding keep the state the add-in sets.
using System.ComponentModel;

namespace AddinExpress.MSO
{
    public class ADXTaskPane : Component
    {
        public bool Visible { get; set; }

        /// <summary>
        /// The pane as shown in one window.
        /// </summary>
        public class ADXCustomTaskPaneInstance
        {
            public ADXTaskPane Parent { get; }

            public bool Visible { get; set; }
        }
    }
}
