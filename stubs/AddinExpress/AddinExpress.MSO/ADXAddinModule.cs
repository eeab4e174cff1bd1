// Stand-in for Add-in Express (AddinExpress.MSO): ADXAddinModule, the base of an Office add-in's
// module. The host plays the Office application's part: it sets HostApplication through
// OnConnection, raises start-up and shutdown, finds controls by id and raises keyboard shortcuts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AddinExpress.MSO
{
    public class ADXAddinModule : Component
    {
        private static readonly HashSet<Type> RegisteredTypes = new HashSet<Type>();

        private readonly Queue<ADXSendMessageEventArgs> _messages = new Queue<ADXSendMessageEventArgs>();
        private object _hostApplication;
        private int _dispatchDepth;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>
        /// The host application object. Setting it connects every ADXExcelAppEvents among the
        /// module's components to the new application's events.
        /// </summary>
        public object HostApplication
        {
            get { return _hostApplication; }
            set
            {
                foreach (var events in Components<ADXExcelAppEvents>())
                {
                    events.Disconnect();
                }

                _hostApplication = value;

                if (value != null)
                {
                    foreach (var events in Components<ADXExcelAppEvents>())
                    {
                        events.Connect(value);
                    }
                }
            }
        }

        public string AddinName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Keyboard shortcuts are raised only while this is set.
        /// </summary>
        public bool HandleShortcuts { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXEvents_EventHandler AddinInitialize;

        public event ADXEvents_EventHandler AddinStartupComplete;

        public event ADXEvents_EventHandler AddinBeginShutdown;

        public event ADXError_EventHandler OnError;

        public event ADXSendMessage_EventHandler OnSendMessage;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>
        /// COM registration has no registry here; the registered module types are kept for the
        /// life of the process.
        /// </summary>
        public static void ADXRegister(Type t)
        {
            if (!typeof(ADXAddinModule).IsAssignableFrom(t))
            {
                throw new ArgumentException(t + " is not an add-in module", nameof(t));
            }

            lock (RegisteredTypes)
            {
                RegisteredTypes.Add(t);
            }
        }

        public static void ADXUnregister(Type t)
        {
            lock (RegisteredTypes)
            {
                RegisteredTypes.Remove(t);
            }
        }

        /// <summary>
        /// The host loads the add-in: the application is connected and AddinInitialize raised.
        /// </summary>
        public void OnConnection(object application)
        {
            CurrentInstance = this;
            HostApplication = application;
            Dispatch(() => AddinInitialize?.Invoke(this, EventArgs.Empty));
        }

        public void OnStartupComplete()
        {
            Dispatch(() => AddinStartupComplete?.Invoke(this, EventArgs.Empty));
        }

        public void OnBeginShutdown()
        {
            Dispatch(() => AddinBeginShutdown?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// The host unloads the add-in: the application's events are no longer forwarded.
        /// </summary>
        public void OnDisconnection()
        {
            HostApplication = null;
        }

        /// <summary>
        /// Posts a message to this module: OnSendMessage is raised once the host event or message
        /// being handled now has returned, or at once when nothing is being handled.
        /// </summary>
        public void SendMessage(int message, IntPtr wParam, IntPtr lParam)
        {
            _messages.Enqueue(new ADXSendMessageEventArgs(message));

            if (_dispatchDepth == 0)
            {
                Dispatch(null);
            }
        }

        /// <summary>
        /// The ribbon, backstage or command-bar control whose Id (ControlTag for command-bar
        /// controls) is given, among the module's components; null when there is none.
        /// </summary>
        public Component FindControl(string id)
        {
            return Components<Component>().FirstOrDefault(c =>
                c is ADXRibbonComponent r && r.Id == id || c is ADXCommandBarButton b && b.ControlTag == id);
        }

        /// <summary>
        /// Raises the Action of the keyboard shortcut with the given text ("Ctrl+Shift+Z"). False
        /// when the module does not handle shortcuts or none has that text.
        /// </summary>
        public bool RaiseShortcut(string shortcutText)
        {
            string Normalise(string text) => (text ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();

            var shortcut = Components<ADXKeyboardShortcut>()
                .FirstOrDefault(s => Normalise(s.ShortcutText) == Normalise(shortcutText));

            if (!HandleShortcuts || shortcut == null)
            {
                return false;
            }

            shortcut.RaiseAction();
            return true;
        }

        internal IEnumerable<T> Components<T>()
        {
            var container = GetContainer();
            return container == null ? Enumerable.Empty<T>() : container.Components.OfType<T>().ToList();
        }

        /// <summary>
        /// Runs a handler the way Add-in Express does: an exception goes to OnError, and posted
        /// messages are delivered when the outermost handler returns.
        /// </summary>
        internal void Dispatch(Action action)
        {
            _dispatchDepth++;
            try
            {
                Invoke(action);

                if (_dispatchDepth == 1)
                {
                    while (_messages.Count > 0)
                    {
                        var message = _messages.Dequeue();
                        Invoke(() => OnSendMessage?.Invoke(this, message));
                    }
                }
            }
            finally
            {
                _dispatchDepth--;
            }
        }

        internal static void DispatchCurrent(Action action)
        {
            if (CurrentInstance == null)
            {
                action();
            }
            else
            {
                CurrentInstance.Dispatch(action);
            }
        }

        private void Invoke(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                var args = new ADXErrorEventArgs(ex);
                OnError?.Invoke(args);

                if (!args.Handled)
                {
                    throw;
                }
            }
        }
    }
}
