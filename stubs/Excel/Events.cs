// Stands in for the application event interface and delegates of Excel's interop assembly
// (Microsoft.Office.Interop.Excel): AppEvents_Event on the application, with Excel's delegate
// names and signatures.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// These only declare events, so whatever implements AppEvents_Event decides when each fires. A
    /// handler sets ref Cancel to true to ask that the close or the double-click default be
    /// dropped.
    /// </summary>
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetBeforeDoubleClickEventHandler(object Sh, Range Target, ref bool Cancel);
    public delegate void AppEvents_SheetFollowHyperlinkEventHandler(object Sh, Hyperlink Target);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_AfterCalculateEventHandler();

    public interface AppEvents_Event
    {
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_SheetActivateEventHandler SheetActivate;
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        event AppEvents_SheetBeforeDoubleClickEventHandler SheetBeforeDoubleClick;
        event AppEvents_SheetFollowHyperlinkEventHandler SheetFollowHyperlink;
        event AppEvents_WindowActivateEventHandler WindowActivate;
        event AppEvents_AfterCalculateEventHandler AfterCalculate;
    }
}
