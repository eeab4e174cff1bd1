/*
 * Helps the add-in with windows. It places WinForms windows relative to the Excel window and runs
 * work while a loader window stays up on its own thread. It also searches the WPF visual tree. The
 * loader gets a separate STA thread with its own dispatcher, so it keeps painting while the
 * calling thread is busy with the work. The loader variable is set on that thread and read by the
 * caller, and Close marshals back onto the loader's dispatcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using Serilog;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    public static class UIUtils
    {
        public delegate void BackgroundMethod();

        public static ExcelUiPauser ActivePauser { get; set; }
        
        public static DialogResult OpenWindow(Form window, bool showDialog = false)
        {
            window.StartPosition = FormStartPosition.Manual;
            // Excel reports its position in points, and dividing by 72 then multiplying by 96
            // gives pixels at 96 DPI. For example, a Left of 144 points becomes 192 pixels, plus
            // 200 gives 392.
            window.Left = (int) Math.Round(AddinModule.CurrentInstance.ExcelApp.Left / 72.0 * 96.0 + 200.0);
            window.Top = (int) Math.Round(AddinModule.CurrentInstance.ExcelApp.Top / 72.0 * 96.0 + 200.0);
            window.TopMost = true;

            if (showDialog)
            {
                return window.ShowDialog();
            }

            window.Show();
            // A modeless window has no result yet, so None is returned.
            return DialogResult.None;
        }

        [Obsolete]
        public static void RunLoader(BackgroundMethod method, string methodName = null)
        {
            if (method == null)
            {
                return;
            }

            var loaderId = Guid.NewGuid();
            // The centre of the Excel window in pixels. For example, a Left of 0 and a Width of
            // 1440 points give 720 points, which is 960 pixels.
            var windowCentre = ((AddinModule.CurrentInstance.ExcelApp.Left +
                                 AddinModule.CurrentInstance.ExcelApp.Width / 2.0) / 72.0) * 96.0;
            var windowTop = (AddinModule.CurrentInstance.ExcelApp.Top / 72.0) * 96.0;
            
            // Assigned on the loader thread and stays null until that thread has built the
            // instance, hence the null-conditional calls below.
            ILoaderInstance loaderInstance = null;

            var thread = new Thread(
                () =>
                {
                    try
                    {
                        ShowLoader();
                        Dispatcher.Run();
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Error running loader");
                    }

                    // A method of its own, so where WPF is missing (Mono) the window's load fails
                    // inside the try above rather than ending the process.
                    void ShowLoader()
                    {
                        loaderInstance = new LoaderInstance(loaderId, windowCentre, windowTop, methodName);
                        // Blocks this thread until the window closes, and closing it begins the
                        // shutdown of this thread's dispatcher.
                        loaderInstance.ShowDialog();
                    }
                });

            // WPF windows need an STA thread, and as a background thread it cannot keep the
            // process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;

            thread.Start();

            try
            {
                method();
            }
            catch (Exception ex)
            {
                HandleException(ex, loaderInstance);
            }
            finally
            {
                // Runs on both the success and failure paths, after HandleException has already
                // tried to close the loader on failure.
                loaderInstance?.Close();
            }
        }

        /// <summary>
        /// Unlike RunLoader, a null method is not checked for. The loader is closed in the try on
        /// success and by HandleException on failure.
        /// </summary>
        public static async Task RunLoaderAsync(Func<Task> method, string methodName)
        {
            var loaderId = Guid.NewGuid();
            var windowCentre = ((AddinModule.CurrentInstance.ExcelApp.Left +
                                 AddinModule.CurrentInstance.ExcelApp.Width / 2.0) / 72.0) * 96.0;
            var windowTop = (AddinModule.CurrentInstance.ExcelApp.Top / 72.0) * 96.0;
            
            ILoaderInstance loaderInstance = null;

            var thread = new Thread(
                () =>
                {
                    try
                    {
                        ShowLoader();
                        Dispatcher.Run();
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Error running loader");
                    }

                    // As in RunLoader: the window's load fails inside the try where WPF is missing.
                    void ShowLoader()
                    {
                        loaderInstance = new LoaderInstance(loaderId, windowCentre, windowTop, methodName);
                        loaderInstance.ShowDialog();
                    }
                });

            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            
            thread.Start();

            try
            {
                await method();
                // This may run on whatever thread the await resumes on, which is fine because
                // Close invokes onto the loader's own dispatcher.
                loaderInstance?.Close();
            }
            catch (Exception ex)
            {
                HandleException(ex, loaderInstance);
            }
        }

        /// <summary>
        /// Logs the error first, then closes the loader before showing it, so the error is not left
        /// behind the loader window. If Close throws (it rethrows its own failure after logging
        /// it), the catch still shows the original exception.
        /// </summary>
        private static void HandleException(Exception ex, ILoaderInstance loaderInstance)
        {
            Log.Logger.AddThreadDetails().Error(ex, "An unhandled UI exception occurred");

            try
            {
                loaderInstance?.Close();
                ex.Show();
            }
            catch
            {
                ex.Show();
            }
        }

        /// <summary>
        /// Recursively walks up from child and returns the nearest ancestor of type T. The child
        /// itself is never returned.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // get parent item
            var parentObject = VisualTreeHelper.GetParent(child);

            // we've reached the end of the tree
            if (parentObject == null) return null;

            // check if the parent matches the type we're looking for
            if (parentObject is T parent)
            {
                return parent;
            }

            return FindVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Searches depth-first: a non-matching child is fully searched before its next sibling is
        /// checked. The result is therefore the first match in that order, not the shallowest one.
        /// prop itself is not tested, and null means no match.
        /// </summary>
        public static T GetFirstChildByType<T>(DependencyObject prop) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(prop); i++)
            {
                var child = VisualTreeHelper.GetChild(prop, i);

                if (!(child is null))
                {
                    if (!(child is T dependencyObject))
                    {
                        dependencyObject = GetFirstChildByType<T>(child);
                        if (!(dependencyObject is null))
                            return dependencyObject;
                    }
                    else
                    {
                        return dependencyObject;
                    }
                }
            }

            return null;
        }
    }
}
