using System;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    /// <summary>
    /// Takes the add-in's task pane out of the Excel window while one of Excel's own modal dialogs
    /// is open, and puts it back as it was when disposed.
    /// </summary>
    public class UndockExcel : IDisposable
    {
        private readonly MainItemPane _pane;
        private readonly bool _wasVisible;

        public UndockExcel()
        {
            _pane = Utils.GetMainPane();
            _wasVisible = _pane != null && _pane.Visible;

            if (_wasVisible)
            {
                _pane.Visible = false;
            }
        }

        public void Dispose()
        {
            if (_wasVisible)
            {
                _pane.Visible = true;
            }
        }
    }
}
