// Stand-in for Add-in Express (AddinExpress.MSO): the context-menu (command bar) components and
// keyboard shortcuts. Each keeps what the designer code sets on it; the host raises a menu
// button's Click through RaiseClick and a shortcut's Action through ADXAddinModule.RaiseShortcut.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    /// <summary>
    /// A context menu of the host, named by CommandBarName ("Cell" is the cell's right-click menu).
    /// </summary>
    public class ADXContextMenu : Component
    {
        public ADXContextMenu(IContainer container)
        {
            container?.Add(this);
        }

        public string CommandBarName { get; set; }

        public string CommandBarTag { get; set; }

        public Collection<ADXCommandBarButton> Controls { get; } = new Collection<ADXCommandBarButton>();

        public ADXOfficeHostApp SupportedApp { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }
    }

    public class ADXCommandBarButton : Component
    {
        public ADXCommandBarButton(IContainer container)
        {
            container?.Add(this);
        }

        public string Caption { get; set; }

        /// <summary>
        /// The button's tag; ADXAddinModule.FindControl finds it by this.
        /// </summary>
        public string ControlTag { get; set; }

        public int Image { get; set; } = -1;

        public ImageList ImageList { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXMsoButtonStyle Style { get; set; }

        public bool Temporary { get; set; }

        public int UpdateCounter { get; set; }

        public bool Visible { get; set; } = true;

        public event ADXClick_EventHandler Click;

        public void RaiseClick()
        {
            ADXAddinModule.DispatchCurrent(() => Click?.Invoke(this));
        }
    }

    public class ADXKeyboardShortcut : Component
    {
        public ADXKeyboardShortcut(IContainer container)
        {
            container?.Add(this);
        }

        /// <summary>
        /// The keys, as "Ctrl+Shift+Z".
        /// </summary>
        public string ShortcutText { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXAction_EventHandler Action;

        public void RaiseAction()
        {
            ADXAddinModule.DispatchCurrent(() => Action?.Invoke(this));
        }
    }
}
