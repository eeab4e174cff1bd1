/*
 * Shows WPF panels inside an Add-in Express task pane by putting an ElementHost in this WinForms
 * control and swapping its Child. Each ShowPanel call first runs PaneSetup, which adds the host
 * only while the control has no children, then builds a view for the requested PanelType. A type
 * the switch does not handle closes the pane instead. Closing hides the pane and disposes the host
 * through CleanUp, so a later ShowPanel adds a new one. One overload takes a WorkpaperRecord; the
 * other takes an optional WorkpaperSelectionResult and passes it on to the new view.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using AddinExpress.MSO;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Views.FileSources;
using Excel = Microsoft.Office.Interop.Excel;

namespace Workpapers.Next.Views
{
    public partial class MainItemPane : UserControl
    {
        /// <summary>
        /// Holds the current WPF view as its Child. It is null until PaneSetup runs, and null again
        /// after CleanUp.
        /// </summary>
        private ElementHost _elementHost;

        public MainItemPane()
        {
            InitializeComponent();
        }

        internal void CleanUp()
        {
            // Makes CleanUp safe to call repeatedly, for example when PaneClose runs on a pane
            // that was never set up.
            if (_elementHost == null)
                return;

            Controls.Remove(_elementHost);
            _elementHost.Dispose();
            _elementHost = null;
        }

        internal void PaneSetup(ADXTaskPane pane)
        {
            // If any control is already present, the existing host is reused, so repeated
            // ShowPanel calls do not stack hosts. This depends on CleanUp having removed the old
            // host before a new one is needed.
            if (HasChildren)
                return;

            _elementHost = new ElementHost { Name = "elementHost1", Dock = DockStyle.Fill };
            Controls.Add(_elementHost);
        }

        internal void PaneClose(ADXTaskPane pane)
        {
            pane.Visible = false;
            CleanUp();
        }

        /// <summary>
        /// Builds the record-based panels. Only Chat, which receives the record, and ClassFunds are
        /// built here; any other type closes the pane.
        /// </summary>
        internal void ShowPanel(ADXTaskPane.ADXCustomTaskPaneInstance pane, PanelType panelType, WorkpaperRecord record)
        {
            PaneSetup(pane.Parent);

            UIElement content = null;
            switch (panelType)
            {
                case PanelType.Chat:
                    content = new Chat(record);
                    break;
                case PanelType.ClassFunds:
                    content = new ClassFunds();
                    break;
            }

            // A null content means panelType matched no case, so the pane is hidden and the host
            // is disposed rather than left showing a stale view.
            if (content == null)
            {
                PaneClose(pane.Parent);
                return;
            }

            _elementHost.Child = content;
            pane.Visible = true;
        }

        /// <summary>
        /// selectionResult defaults to null, but the Worksheet and MultipleSheet cases dereference
        /// it, so callers must supply it for those types.
        /// </summary>
        internal void ShowPanel(ADXTaskPane.ADXCustomTaskPaneInstance pane, PanelType panelType, WorkpaperSelectionResult selectionResult = null)
        {
            PaneSetup(pane.Parent);

            UIElement content = null;
            switch (panelType)
            {
                case PanelType.FirstChoice:
                    content = new AddWorkpaperChoice();
                    break;
                case PanelType.Worksheet:
                {
                    Excel.Workbook workbook = null;
                    try
                    {
                        // The sheet's Parent is taken as its workbook so AppState can report the
                        // entity type. The finally block releases this COM reference even if the
                        // view constructor throws.
                        workbook = ((Excel._Worksheet)selectionResult.TargetSheet).Parent as Excel.Workbook;
                        content = new AddWorksheet(selectionResult.Section, AppState.EntityType(workbook));
                    }
                    finally
                    {
                        if (workbook != null)
                            Marshal.ReleaseComObject(workbook);
                    }
                    break;
                }
                case PanelType.InternalSheet:
                {
                    var internalSheet = new AddInternalSheet();
                    internalSheet.SetList(false);
                    content = internalSheet;
                    break;
                }
                case PanelType.SmartLink:
                    content = new AddSmartLink();
                    break;
                case PanelType.MultipleSheet:
                {
                    var selectWorksheet = new SelectWorksheet(selectionResult.SheetsToImport, selectionResult.VisibleSheets);
                    content = selectWorksheet;
                    break;
                }
                case PanelType.ClassFunds:
                    content = new ClassFunds();
                    break;
                case PanelType.FileSources:
                    content = new FileSourcesView();
                    break;
            }

            if (content == null)
            {
                PaneClose(pane.Parent);
                return;
            }

            // The as-cast relies on the chosen view implementing IWorkpaperResultUi whenever a
            // selection result is passed.
            if (selectionResult != null)
                (content as IWorkpaperResultUi).SelectionResult = selectionResult;

            _elementHost.Child = content;
            pane.Visible = true;
        }

        internal void HidePanel(ADXTaskPane.ADXCustomTaskPaneInstance pane)
        {
            PaneClose(pane.Parent);
        }
    }
}
