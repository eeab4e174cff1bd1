/*
 * Pauses Excel's UI (screen updating, events, calculation, status bar, alerts, scroll bars) for
 * the lifetime of a using block and turns it back on in Dispose. One pauser at a time is
 * registered in UIUtils.ActivePauser; a Pause call on another instance while one is registered
 * does nothing, so only the registered pauser re-enables Excel. The calculation mode read on pause
 * is kept in a static field and put back on enable.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    public class ExcelUiPauser : IDisposable
    {
        private bool _active;

        /// <summary>
        /// Static, so it holds the mode captured by the most recent DisableExcel call; null when
        /// that mode could not be read.
        /// </summary>
        private static XlCalculation? _calculationBeforePause;

        public string Caller { get; private set; }

        public ExcelUiPauser Pause(
            bool hideScrollBars = false,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0, bool disableLog = false)
        {
            Caller = $"{memberName} {sourceFilePath}: Line {sourceLineNumber}";

            if (UIUtils.ActivePauser != null && !ReferenceEquals(UIUtils.ActivePauser, this))
            {
                if(!disableLog) Log.Logger.AddThreadDetails().Debug("[PAUSER] Bypassing this UI pause because there is already an active UI pauser which was called from {Caller}. {StackTrace}", UIUtils.ActivePauser.Caller, Environment.StackTrace);
                // Returned without setting _active, so disposing this instance leaves Excel paused
                // for the registered pauser to restore.
                return this;
            }

            Log.Logger.AddThreadDetails().Debug("[PAUSER] Disabling Excel UI");
            UIUtils.ActivePauser = this;
            // Marks this instance as the one that must re-enable Excel and clear
            // UIUtils.ActivePauser on Dispose.
            _active = true;
            DisableExcel(hideScrollBars);

            return this;
        }

        public void Dispose()
        {
            // A bypassed or already disposed pauser returns here, so calling Dispose twice has no
            // further effect.
            if (!_active) return;
            
            Log.Logger.AddThreadDetails().Debug("[PAUSER] Enabling Excel UI");
            EnableExcel();
            
            UIUtils.ActivePauser = null;
            _active = false;
        }

        private static void DisableExcel(bool hideScrollBars = false)
        {
            var excel = AddinModule.CurrentInstance.ExcelApp;
            // Each property is set in its own try, so a failed COM call skips only that one
            // setting and the rest still apply.
            try { excel.DisplayScrollBars = false; }
            catch { }
            try { excel.ScreenUpdating = false; }
            catch { }
            try { excel.EnableEvents = false; }
            catch { }
            try { _calculationBeforePause = excel.Calculation; }
            catch { _calculationBeforePause = null; }
            try { excel.Calculation = XlCalculation.xlCalculationManual; }
            catch { }
            try { excel.DisplayStatusBar = false; }
            catch { }
            try { excel.DisplayAlerts = false; }
            catch { }
        }

        private static void EnableExcel()
        {
            var excel = AddinModule.CurrentInstance.ExcelApp;
            try { excel.Interactive = true; }
            catch { }
            try { excel.DisplayScrollBars = true; }
            catch { }
            try { excel.ScreenUpdating = true; }
            catch { }
            // Calculation is set back to the mode it was in before the pause, or to automatic
            // if that mode could not be read.
            try { excel.Calculation = _calculationBeforePause ?? XlCalculation.xlCalculationAutomatic; }
            catch { }
            try { excel.EnableEvents = true; }
            catch { }
            try { excel.DisplayStatusBar = true; }
            catch { }
            try { excel.DisplayAlerts = true; }
            catch { }
        }
    }
}
