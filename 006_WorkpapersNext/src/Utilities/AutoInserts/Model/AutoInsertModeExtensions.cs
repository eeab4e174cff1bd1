/*
 * Says whether an auto-insert mode produces or fills a worksheet: prior-year copy, template
 * insert, or rollover into an existing sheet.
 */
namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public static class AutoInsertModeExtensions
    {
        public static bool LinksToWorksheet(this AutoInsertMode mode) => mode == AutoInsertMode.CopySheetFromPriorYear || mode == AutoInsertMode.InsertSheetFromTemplate || mode == AutoInsertMode.RolloverIntoExistingSheet;
    }
}
