// Stands in for the event interfaces and delegates of Excel's interop assembly
// (Microsoft.Office.Interop.Excel): AppEvents_Event on the application, DocEvents_Event on a
// worksheet, with Excel's delegate names and signatures.
namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetDeactivateEventHandler(object Sh);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetBeforeDoubleClickEventHandler(object Sh, Range Target, ref bool Cancel);
    public delegate void AppEvents_SheetFollowHyperlinkEventHandler(object Sh, Hyperlink Target);
    public delegate void AppEvents_SheetCalculateEventHandler(object Sh);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_WindowDeactivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_AfterCalculateEventHandler();

    public delegate void DocEvents_ActivateEventHandler();
    public delegate void DocEvents_DeactivateEventHandler();
    public delegate void DocEvents_ChangeEventHandler(Range Target);
    public delegate void DocEvents_SelectionChangeEventHandler(Range Target);
    public delegate void DocEvents_BeforeDoubleClickEventHandler(Range Target, ref bool Cancel);
    public delegate void DocEvents_FollowHyperlinkEventHandler(Hyperlink Target);
    public delegate void DocEvents_CalculateEventHandler();

    public interface AppEvents_Event
    {
        event AppEvents_NewWorkbookEventHandler NewWorkbook;
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        event AppEvents_SheetActivateEventHandler SheetActivate;
        event AppEvents_SheetDeactivateEventHandler SheetDeactivate;
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        event AppEvents_SheetBeforeDoubleClickEventHandler SheetBeforeDoubleClick;
        event AppEvents_SheetFollowHyperlinkEventHandler SheetFollowHyperlink;
        event AppEvents_SheetCalculateEventHandler SheetCalculate;
        event AppEvents_WindowActivateEventHandler WindowActivate;
        event AppEvents_WindowDeactivateEventHandler WindowDeactivate;
        event AppEvents_AfterCalculateEventHandler AfterCalculate;
    }

    public interface DocEvents_Event
    {
        event DocEvents_ActivateEventHandler Activate;
        event DocEvents_DeactivateEventHandler Deactivate;
        event DocEvents_ChangeEventHandler Change;
        event DocEvents_SelectionChangeEventHandler SelectionChange;
        event DocEvents_BeforeDoubleClickEventHandler BeforeDoubleClick;
        event DocEvents_FollowHyperlinkEventHandler FollowHyperlink;
        event DocEvents_CalculateEventHandler Calculate;
    }
}
