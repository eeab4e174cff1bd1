/*
 * Shows a loader window on whichever thread constructs it and lets other threads show or close it.
 * The constructor binds the instance to the calling thread's dispatcher, and closing the window
 * shuts that dispatcher down so the thread's message loop can end. Show and Close go through that
 * dispatcher with Invoke, so the caller waits until the work is done on the owning thread.
 * ShowDialog does not marshal, so it must run on the constructing thread, where it blocks until
 * the window closes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Views;

namespace Workpapers.Next.Utilities
{
    public class LoaderInstance : ILoaderInstance
    {
        private readonly Loader _loader;
        private readonly Dispatcher _currentDispatcher;
        private readonly string _methodName;
        private readonly string _stackTraceOfOpen;

        public Guid Id { get; set; }

        /// <summary>
        /// Must run on the thread meant to own the window, since it captures that thread's
        /// dispatcher and installs a matching synchronization context there. The window is centred
        /// on windowCentre, for example a centre of 960 and a width of 300 give a Left of 810, and
        /// it sits 350 below windowTop.
        /// </summary>
        public LoaderInstance(Guid id, double windowCentre, double windowTop, string methodName)
        {
            Id = id;

            SynchronizationContext.SetSynchronizationContext(
                new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));

            _currentDispatcher = Dispatcher.CurrentDispatcher;
            _loader = new Loader();
            _loader.Closed += delegate { _currentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background); };
            _loader.WindowStartupLocation = WindowStartupLocation.Manual;
            _loader.Left = windowCentre - _loader.Width / 2;
            _loader.Top = windowTop + 350;
            _methodName = methodName;
            // Captured here so an error in Close can log where the loader was opened.
            _stackTraceOfOpen = Environment.StackTrace;
        }

        public void Show()
        {
            _currentDispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
            {
                Log.Logger.AddThreadDetails().Debug("[LOADER] {MethodName} - Show", _methodName);
                _loader.Show();
            }));
        }

        public void ShowDialog()
        {
            Log.Logger.AddThreadDetails().Debug("[LOADER] {MethodName} - Show Dialog", _methodName);
            _loader.ShowDialog();
        }

        public void Close()
        {
            _currentDispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
            {
                try
                {
                    Log.Logger.AddThreadDetails().Debug("[LOADER] {MethodName} - Close", _methodName);
                    _loader.Close();
                }
                catch (Exception ex)
                {
                    // The error reaches the caller of Close through Invoke, wrapped with a message
                    // asking the user to close the window by hand.
                    Log.Logger.AddThreadDetails().Error(ex,
                        "[LOADER] {MethodName} - Error closing loader. Launched from {StackTrace}.", _methodName,
                        _stackTraceOfOpen);
                    throw new Exception("Error closing loading window, please close manually", ex);
                }
            }));
        }
    }
}
