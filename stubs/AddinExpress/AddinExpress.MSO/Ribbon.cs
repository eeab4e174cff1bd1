// Stand-in for Add-in Express (AddinExpress.MSO): the ribbon components. Each keeps what the
// designer code sets on it; the host raises a button's OnClick through RaiseClick.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    /// <summary>
    /// What every ribbon and backstage control shares: its id, caption, visibility and the
    /// ribbons it shows on.
    /// </summary>
    public abstract class ADXRibbonComponent : Component
    {
        protected ADXRibbonComponent(IContainer container)
        {
            container?.Add(this);
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public bool Visible { get; set; } = true;

        public Color ImageTransparentColor { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }

        public Collection<Component> Controls { get; } = new Collection<Component>();
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }

        public Collection<Component> Controls { get; } = new Collection<Component>();
    }

    public class ADXRibbonBox : ADXRibbonComponent
    {
        public ADXRibbonBox(IContainer container) : base(container)
        {
        }

        public ADXRibbonXBoxStyle BoxStyle { get; set; }

        public Collection<Component> Controls { get; } = new Collection<Component>();
    }

    public class ADXRibbonMenu : ADXRibbonComponent
    {
        public ADXRibbonMenu(IContainer container) : base(container)
        {
        }

        public Collection<Component> Controls { get; } = new Collection<Component>();
    }

    public class ADXRibbonMenuSeparator : ADXRibbonComponent
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonSeparator : ADXRibbonComponent
    {
        public ADXRibbonSeparator(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonLabel : ADXRibbonComponent
    {
        public ADXRibbonLabel(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonComponent
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public int Image { get; set; } = -1;

        public ImageList ImageList { get; set; }

        public string ScreenTip { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        public bool ShowCaption { get; set; } = true;

        /// <summary>
        /// A toggle button flips Pressed on each click and passes the new state to OnClick.
        /// </summary>
        public bool ToggleButton { get; set; }

        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>
        /// The user clicks the button.
        /// </summary>
        public void RaiseClick()
        {
            if (ToggleButton)
            {
                Pressed = !Pressed;
            }

            ADXAddinModule.DispatchCurrent(() => OnClick?.Invoke(this, new RibbonControl(Id), ToggleButton && Pressed));
        }
    }
}
