/*
 * Chooses the WPF data template for each auto-insert row by looking up a resource key built from
 * the record's insert mode; an item that is not an AutoInsertRecord, or has an unlisted mode, gets
 * "AutoInsertTemplate".
 */
using System.Windows;
using System.Windows.Controls;
using Workpapers.Next.Common;
using Workpapers.Next.Utilities.AutoInserts.Model;

namespace Workpapers.Next.Views.AutoInsert
{
    public class RecordTemplateSelector : DataTemplateSelector
    {
        public Control Owner { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (element == null)
            {
                // Without a FrameworkElement there is nothing to call FindResource on, so no
                // template is chosen.
                return null;
            }
            var wpType = string.Empty;
            
            var record = item as AutoInsertRecord;
            if (record != null)
            {
                // This has a side effect: a record that has a template gets its download flags
                // turned on the first time its row is templated.
                if (record.Template != null && !record.CanDownloadTemplate)
                {
                    record.CanDownloadTemplate = true;
                    record.DownloadTemplate = true;
                }
                switch (record.InsertMode)
                {
                    case AutoInsertMode.InsertStandalone:
                        // Gives "AutoInsertStandaloneHyperlink" for link workpapers and
                        // "AutoInsertStandaloneComment" for every other type.
                        wpType = record.DestinationRecord.WPType == WorkpaperType.Link ? "Hyperlink" : "Comment";
                        return element.FindResource("AutoInsertStandalone" + wpType) as DataTemplate;
                    case AutoInsertMode.CopySheetFromPriorYear:
                        return element.FindResource("AutoInsertTemplateRollOver") as DataTemplate;
                    case AutoInsertMode.InsertSheetFromTemplate:
                        // A roll-over record gets "AutoInsertTemplateRollOver", the same template
                        // as CopySheetFromPriorYear; any other record gets "AutoInsertTemplate".
                        wpType = record.IsRollOver ? "RollOver" : string.Empty;
                        return element.FindResource("AutoInsertTemplate" + wpType) as DataTemplate;

                    case AutoInsertMode.RolloverIntoExistingSheet:
                        return element.FindResource("AutoInsertLink") as DataTemplate;
                }
            }

            // FindResource searches up the element tree and then application resources, and throws
            // if a key is not found, so every key built above must exist in XAML.
            return element.FindResource("AutoInsertTemplate") as DataTemplate;
        }
    }
}
