/*
 * Bundles the destination Excel workbook, its config looked up at construction, a per-instance
 * session GUID and an optional import workbook name for an auto-insert run; disposal releases the
 * workbook COM reference once.
 */
using System;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities.AutoInserts
{
  // Note: Not intended to be inherited, we're using this for passing values around for auto inserts.
  public class AutoInsertUiParameters : IDisposable
  {
    Microsoft.Office.Interop.Excel.Workbook _destinationWorkbook;
    bool _isDisposed;

    public Microsoft.Office.Interop.Excel.Workbook DestinationWorkbook
    {
      get { return _destinationWorkbook; }
      private set { _destinationWorkbook = value; }
    }

    public WorkbookConfig DestinationConfig { get; }

    public Guid SessionId = Guid.NewGuid();

    public WorkbookName? ImportWorkbookName { get; private set; }


    public AutoInsertUiParameters ( Microsoft.Office.Interop.Excel.Workbook workbook )
    {
      DestinationWorkbook = workbook;
      // Fetched once here; the property has no setter, so it stays fixed for this instance.
      DestinationConfig = AppState.GetWorkbookConfig (workbook);
    }


    public void SetImportWorkbookName ( WorkbookName? workbookName )
    {
      ImportWorkbookName = workbookName;
    }

    /// <summary>
    /// True only once a non-null name has been set; passing null clears it again.
    /// </summary>
    public bool HasOpeningBalances => ImportWorkbookName.HasValue;

    public void Dispose ()
    {
      Dispose (true);
      GC.SuppressFinalize (this);
    }


    protected void Dispose ( bool isDisposing )
    {
      try
      {
        if (_isDisposed) return;

        ComHelper.ReleaseCom (ref _destinationWorkbook, nameof (DestinationWorkbook), true);
      }
      finally
      {
        // Set in finally so a release that throws is not retried by a later Dispose call.
        _isDisposed = true;
      }
    }
  }
}
