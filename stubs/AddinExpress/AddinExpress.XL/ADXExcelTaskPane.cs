// Stand-in for Add-in Express (AddinExpress.XL): ADXExcelTaskPane, the base of a pane shown inside
// the Excel window. It is a plain WinForms control here.
using System.Windows.Forms;

namespace AddinExpress.XL
{
    public class ADXExcelTaskPane : UserControl
    {
    }
}
