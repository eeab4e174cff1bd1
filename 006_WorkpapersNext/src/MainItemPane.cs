using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using AddinExpress.XL;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Views;
using Workpapers.Next.Views.FileSources;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Next
{
    /// <summary>
    /// The task pane Add-in Express shows in the Excel window (the TaskPaneClassName of the
    /// module's task-pane item). It hosts one WPF panel at a time; showing a panel replaces the one
    /// before, and hiding the pane drops it.
    /// </summary>
    public class MainItemPane : ADXExcelTaskPane
    {
        /// <summary>
        /// The ElementHost showing the panel, while one is shown. Typed as a control, so the pane
        /// loads where WPF interop is missing (Mono) until a panel is shown.
        /// </summary>
        private Control _host;

        /// <summary>
        /// The panel on show; null while the pane is hidden.
        /// </summary>
        internal UIElement Panel => (_host as ElementHost)?.Child;

        /// <summary>
        /// Shows the panel of the type; a selection result is handed to the panel, and a record to
        /// the chat panel. A type with no panel hides the pane.
        /// </summary>
        internal void ShowPanel(PanelType panelType, WorkpaperSelectionResult selectionResult = null, WorkpaperRecord wpr = null)
        {
            UIElement content = null;
            switch (panelType)
            {
                case PanelType.FirstChoice:
                    content = new AddWorkpaperChoice();
                    break;
                case PanelType.Worksheet:
                    // Only the entity type of the target's workbook is needed.
                    var workbook = ((Excel._Worksheet)selectionResult.TargetSheet).Parent as Excel.Workbook;
                    try
                    {
                        content = new AddWorksheet(selectionResult.Section, AppState.EntityType(workbook));
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref workbook, "workbook", false);
                    }
                    break;
                case PanelType.InternalSheet:
                    var internalSheet = new AddInternalSheet();
                    internalSheet.SetList(false);
                    content = internalSheet;
                    break;
                case PanelType.SmartLink:
                    content = new AddSmartLink();
                    break;
                case PanelType.MultipleSheet:
                    content = new SelectWorksheet(selectionResult.SheetsToImport, selectionResult.VisibleSheets);
                    break;
                case PanelType.Chat:
                    content = new Chat(wpr);
                    break;
                case PanelType.ClassFunds:
                    content = new ClassFunds();
                    break;
                case PanelType.FileSources:
                    content = new FileSourcesView();
                    break;
            }

            if (selectionResult != null && content is IWorkpaperResultUi resultUi)
            {
                resultUi.SelectionResult = selectionResult;
            }

            ShowPanel(content);
        }

        internal void ShowPanel(UIElement content)
        {
            if (content == null)
            {
                HidePanel();
                return;
            }

            if (_host == null)
            {
                _host = new ElementHost { Name = "elementHost1", Dock = DockStyle.Fill };
                Controls.Add(_host);
            }

            ((ElementHost)_host).Child = content;
            Visible = true;
        }

        internal void HidePanel()
        {
            Visible = false;

            if (_host == null)
            {
                return;
            }

            Controls.Remove(_host);
            _host.Dispose();
            _host = null;
        }

        /// <summary>
        /// Lets the panel on show finish the activation it put off until the pane was up.
        /// </summary>
        internal void DeferredActivate()
        {
            (Panel as IDeferredActivate)?.Activate();
        }
    }
}
