using System.Windows.Forms;
using System.Windows.Forms.Integration;
using UIElement = System.Windows.UIElement;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// A plain Windows Forms window hosting one WPF view, so the view can be opened beside Excel
    /// through UIUtils.OpenWindow.
    /// </summary>
    public class WPFContainerWindow : Form
    {
        public WPFContainerWindow(UIElement view)
        {
            Text = "Smart Workpapers";
            Width = 640;
            Height = 420;
            ShowInTaskbar = true;

            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = view });
        }
    }
}
