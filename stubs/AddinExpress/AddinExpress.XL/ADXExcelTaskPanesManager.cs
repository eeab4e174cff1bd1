// Stand-in for Add-in Express (AddinExpress.XL): the Excel task-pane manager and its items. Once
// its owner module has started, the manager creates, for each item, the pane class the item names
// by TaskPaneClassName and keeps it as the item's TaskPaneInstance.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace AddinExpress.XL
{
    public delegate void ADXInitializeEventHandler(object sender, ADXInitializeEventArgs e);

    public class ADXInitializeEventArgs : EventArgs
    {
    }

    public enum ADXExcelTaskPanePosition
    {
        adxExcelTaskPanePositionLeft,
        adxExcelTaskPanePositionTop,
        adxExcelTaskPanePositionRight,
        adxExcelTaskPanePositionBottom
    }

    public enum ADXExcelSplitter
    {
        adxExcelSplitterNone,
        adxExcelSplitterStandard
    }

    public class ADXExcelTaskPanesManager : Component
    {
        private ADXAddinModule _owner;

        public ADXExcelTaskPanesManager(IContainer container)
        {
            container?.Add(this);
        }

        public Collection<ADXExcelTaskPanesCollectionItem> Items { get; } = new Collection<ADXExcelTaskPanesCollectionItem>();

        /// <summary>
        /// Raised when the owner module initialises, before the panes are created.
        /// </summary>
        public event ADXInitializeEventHandler ADXInitialize;

        /// <summary>
        /// Whether the panes follow activation of the host's child (workbook) windows.
        /// </summary>
        internal bool UseChildActivate { get; set; }

        public void SetOwner(ADXAddinModule owner)
        {
            _owner = owner;
            owner.AddinInitialize += (sender, e) => ADXInitialize?.Invoke(this, new ADXInitializeEventArgs());
            owner.AddinStartupComplete += (sender, e) => CreatePanes();
        }

        /// <summary>
        /// A pane that cannot be created is reported through the module's OnError and leaves its
        /// item's TaskPaneInstance null; the other items still get theirs.
        /// </summary>
        private void CreatePanes()
        {
            foreach (var item in Items.Where(i => i.TaskPaneInstance == null))
            {
                _owner.Dispatch(() => item.CreateTaskPane(_owner.GetType()));
            }
        }
    }

    public class ADXExcelTaskPanesCollectionItem : Component
    {
        public ADXExcelTaskPanesCollectionItem(IContainer container)
        {
            container?.Add(this);
        }

        public bool AlwaysShowHeader { get; set; }

        public bool CloseButton { get; set; }

        public ADXExcelTaskPanePosition Position { get; set; }

        public bool RestoreFromMinimizedState { get; set; }

        public ADXExcelSplitter Splitter { get; set; }

        /// <summary>
        /// The full name of the pane's class.
        /// </summary>
        public string TaskPaneClassName { get; set; }

        /// <summary>
        /// The pane created for the host's window; null until the manager has created it.
        /// </summary>
        public Control TaskPaneInstance { get; private set; }

        internal void CreateTaskPane(Type ownerType)
        {
            var paneType = ownerType.Assembly.GetType(TaskPaneClassName ?? string.Empty) ??
                           AppDomain.CurrentDomain.GetAssemblies()
                               .Select(a => a.GetType(TaskPaneClassName ?? string.Empty))
                               .FirstOrDefault(t => t != null);

            if (paneType == null || !typeof(Control).IsAssignableFrom(paneType))
            {
                throw new InvalidOperationException(
                    "Task pane class '" + TaskPaneClassName + "' was not found or is not a control.");
            }

            TaskPaneInstance = (Control)Activator.CreateInstance(paneType);
        }
    }
}
