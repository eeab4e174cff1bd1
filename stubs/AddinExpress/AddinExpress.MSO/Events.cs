// Stand-in for Add-in Express (AddinExpress.MSO): the delegate, event-argument and enum types the
// add-in's handlers and designer code use.
using System;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);

    public delegate void ADXSendMessage_EventHandler(object sender, ADXSendMessageEventArgs e);

    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);

    public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);

    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);

    public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);

    public delegate void ADXExcelSheetBefore_EventHandler(object sender, ADXExcelSheetBeforeEventArgs e);

    public delegate void ADXExcelHyperlink_EventHandler(object sender, object sheet, object target);

    public delegate void ADXExcelProtectedViewWindowOpen_EventHandler(object sender, object protectedViewWindow);

    public delegate void ADXExcelProtectedViewWindowBeforeEdit_EventHandler(object sender, object protectedViewWindow);

    public delegate void ADXBackstage_EventHandler(object sender, object context);

    public delegate void ADXRibbonOnClick_EventHandler(object sender, IRibbonControl control);

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonOnActionChange_EventHandler(object sender, IRibbonControl control, string text);

    public delegate void ADXClick_EventHandler(object sender);

    public delegate void ADXAction_EventHandler(object sender);

    /// <summary>
    /// What a ribbon or backstage callback is told about the control the user acted on.
    /// </summary>
    public interface IRibbonControl
    {
        /// <summary>
        /// Only Id is given in this stub. The control that Office passes to ribbon callbacks also
        /// carries Context and Tag.
        /// </summary>
        string Id { get; }
    }

    internal class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            ADXError = error;
        }

        public Exception ADXError { get; }

        public bool Handled { get; set; }
    }

    public class ADXSendMessageEventArgs : EventArgs
    {
        public ADXSendMessageEventArgs(int message)
        {
            Message = message;
        }

        public int Message { get; }
    }

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ADXHostBeforeActionEventArgs : ADXCancelEventArgs
    {
        public ADXHostBeforeActionEventArgs(object hostObject)
        {
            HostObject = hostObject;
        }

        public object HostObject { get; }
    }

    public class ADXExcelSheetBeforeEventArgs : ADXCancelEventArgs
    {
        public ADXExcelSheetBeforeEventArgs(object sheet, object range)
        {
            Sheet = sheet;
            Range = range;
        }

        public object Sheet { get; }

        public object Range { get; }
    }

    [Flags]
    public enum ADXOfficeHostApp
    {
        /// <summary>
        /// Only Excel is named in this stub. The library's enum also names the other Office host
        /// applications it supports.
        /// </summary>
        ohaExcel = 1
    }

    [Flags]
    public enum ADXRibbons
    {
        msrExcelWorkbook = 2
    }

    public enum ADXRibbonXBoxStyle
    {
        adxRibbonXBoxStyleHorizontal,
        adxRibbonXBoxStyleVertical
    }

    public enum ADXRibbonXControlSize
    {
        adxRibbonXControlSizeRegular,
        adxRibbonXControlSizeLarge
    }

    public enum ADXMsoButtonStyle
    {
        adxMsoButtonAutomatic,
        adxMsoButtonIconAndCaption = 3
    }
}
