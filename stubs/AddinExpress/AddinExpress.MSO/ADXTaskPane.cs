// Stand-in for Add-in Express (AddinExpress.MSO): ADXTaskPane, an Office custom task pane, and its
// instance shown in one host window. Showing and hiding keep the state the add-in sets.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public class ADXTaskPane : Component
    {
        private readonly List<ADXCustomTaskPaneInstance> _instances = new List<ADXCustomTaskPaneInstance>();
        private bool _visible;

        public ADXTaskPane()
        {
        }

        public ADXTaskPane(IContainer container)
        {
            container?.Add(this);
        }

        /// <summary>
        /// Shows or hides the pane in every window it has an instance in.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                foreach (var instance in _instances)
                {
                    instance.Visible = value;
                }
            }
        }

        /// <summary>
        /// The pane as shown in one window, holding the add-in's control.
        /// </summary>
        public class ADXCustomTaskPaneInstance
        {
            public ADXCustomTaskPaneInstance(ADXTaskPane parent, Control control)
            {
                Parent = parent;
                Control = control;
                parent._instances.Add(this);
            }

            public ADXTaskPane Parent { get; }

            public Control Control { get; }

            public bool Visible { get; set; }
        }
    }
}
