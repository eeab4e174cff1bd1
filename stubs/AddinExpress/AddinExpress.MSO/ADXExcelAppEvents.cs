// Stand-in for Add-in Express (AddinExpress.MSO): ADXExcelAppEvents, which forwards the Excel
// application's events to the add-in. The module connects it to HostApplication; the events are
// found on the application object by name (WorkbookOpen, SheetChange, ...), so any application
// object raising Excel's events with Excel's arguments can be the host.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AddinExpress.MSO
{
    public class ADXExcelAppEvents : Component
    {
        /// <summary>
        /// Only these twelve Excel application events are forwarded in this stub, whereas Add-in
        /// Express's ADXExcelAppEvents also raises others, such as NewWorkbook and
        /// WorkbookBeforeSave.
        /// </summary>
        private static readonly string[] EventNames =
        {
            "WorkbookOpen", "WorkbookActivate", "WorkbookBeforeClose", "WindowActivate", "SheetActivate",
            "SheetChange", "SheetSelectionChange", "SheetBeforeDoubleClick", "SheetFollowHyperlink",
            "AfterCalculate", "ProtectedViewWindowOpen", "ProtectedViewWindowBeforeEdit"
        };

        private readonly List<KeyValuePair<EventInfo, Delegate>> _handlers = new List<KeyValuePair<EventInfo, Delegate>>();
        private object _application;

        public ADXExcelAppEvents(IContainer container)
        {
            container?.Add(this);
        }

        public event ADXHostActiveObject_EventHandler WorkbookOpen;

        public event ADXHostActiveObject_EventHandler WorkbookActivate;

        public event ADXHostBeforeAction_EventHandler WorkbookBeforeClose;

        public event ADXHostWindow_EventHandler WindowActivate;

        public event ADXHostActiveObject_EventHandler SheetActivate;

        public event ADXExcelSheet_EventHandler SheetChange;

        public event ADXExcelSheet_EventHandler SheetSelectionChange;

        public event ADXExcelSheetBefore_EventHandler SheetBeforeDoubleClick;

        public event ADXExcelHyperlink_EventHandler SheetFollowHyperlink;

        public event EventHandler AfterCalculate;

        public event ADXExcelProtectedViewWindowOpen_EventHandler ProtectedViewWindowOpen;

        public event ADXExcelProtectedViewWindowBeforeEdit_EventHandler ProtectedViewWindowBeforeEdit;

        /// <summary>
        /// Subscribes to each of the application's events this component forwards.
        /// </summary>
        internal void Connect(object application)
        {
            Disconnect();
            _application = application;

            var type = application.GetType();
            foreach (string name in EventNames)
            {
                var eventInfo = type.GetEvent(name) ??
                                type.GetInterfaces().Select(i => i.GetEvent(name)).FirstOrDefault(e => e != null);

                // An event the host object does not declare is skipped here without error, so
                // handlers on the matching event above never fire; Add-in Express instead connects
                // to Excel's own application event interface, on which each of these events
                // exists.
                if (eventInfo == null)
                {
                    continue;
                }

                var handler = CreateHandler(eventInfo.EventHandlerType, name);
                eventInfo.AddEventHandler(application, handler);
                _handlers.Add(new KeyValuePair<EventInfo, Delegate>(eventInfo, handler));
            }
        }

        internal void Disconnect()
        {
            foreach (var pair in _handlers)
            {
                pair.Key.RemoveEventHandler(_application, pair.Value);
            }

            _handlers.Clear();
            _application = null;
        }

        /// <summary>
        /// Builds a handler of the application's delegate type that passes the event's arguments
        /// to Forward and copies back what Forward changed in them (a by-ref Cancel).
        /// </summary>
        private Delegate CreateHandler(Type delegateType, string name)
        {
            var parameters = delegateType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var args = Expression.Variable(typeof(object[]), "args");

            var body = new List<Expression>
            {
                Expression.Assign(args, Expression.NewArrayInit(typeof(object),
                    parameters.Select(p => Expression.Convert(p, typeof(object))))),
                Expression.Call(Expression.Constant(this), typeof(ADXExcelAppEvents).GetMethod(nameof(Forward),
                    BindingFlags.NonPublic | BindingFlags.Instance), Expression.Constant(name), args)
            };

            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].IsByRef)
                {
                    body.Add(Expression.Assign(parameters[i],
                        Expression.Convert(Expression.ArrayIndex(args, Expression.Constant(i)), parameters[i].Type)));
                }
            }

            body.Add(Expression.Empty());

            return Expression.Lambda(delegateType, Expression.Block(new[] { args }, body), parameters).Compile();
        }

        private void Forward(string name, object[] a)
        {
            object Arg(int i) => i < a.Length ? a[i] : null;

            ADXAddinModule.DispatchCurrent(() =>
            {
                switch (name)
                {
                    case "WorkbookOpen":
                        WorkbookOpen?.Invoke(this, Arg(0));
                        break;
                    case "WorkbookActivate":
                        WorkbookActivate?.Invoke(this, Arg(0));
                        break;
                    case "WorkbookBeforeClose":
                        var beforeClose = new ADXHostBeforeActionEventArgs(Arg(0)) { Cancel = Arg(1) is true };
                        WorkbookBeforeClose?.Invoke(this, beforeClose);
                        SetCancel(a, 1, beforeClose.Cancel);
                        break;
                    case "WindowActivate":
                        WindowActivate?.Invoke(this, Arg(0), Arg(1));
                        break;
                    case "SheetActivate":
                        SheetActivate?.Invoke(this, Arg(0));
                        break;
                    case "SheetChange":
                        SheetChange?.Invoke(this, Arg(0), Arg(1));
                        break;
                    case "SheetSelectionChange":
                        SheetSelectionChange?.Invoke(this, Arg(0), Arg(1));
                        break;
                    case "SheetBeforeDoubleClick":
                        var doubleClick = new ADXExcelSheetBeforeEventArgs(Arg(0), Arg(1)) { Cancel = Arg(2) is true };
                        SheetBeforeDoubleClick?.Invoke(this, doubleClick);
                        SetCancel(a, 2, doubleClick.Cancel);
                        break;
                    case "SheetFollowHyperlink":
                        SheetFollowHyperlink?.Invoke(this, Arg(0), Arg(1));
                        break;
                    case "AfterCalculate":
                        AfterCalculate?.Invoke(this, EventArgs.Empty);
                        break;
                    case "ProtectedViewWindowOpen":
                        ProtectedViewWindowOpen?.Invoke(this, Arg(0));
                        break;
                    case "ProtectedViewWindowBeforeEdit":
                        ProtectedViewWindowBeforeEdit?.Invoke(this, Arg(0));
                        break;
                }
            });
        }

        private static void SetCancel(object[] a, int index, bool cancel)
        {
            if (index < a.Length && a[index] is bool)
            {
                a[index] = cancel;
            }
        }
    }
}
